/*
 * Holds an update's readme as plain text or HTML; Extension gives the matching file suffix, and
 * SaveToFile writes the content as UTF-8.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System.IO;
    using System.Text;

    public class Description
    {
        public Description(DescType type, string content)
        {
            this.Type = type;
            this.Content = content;
        }

        public enum DescType
        {
            Text,
            Html
        }

        public DescType Type { get; private set; }

        public string Content { get; private set; }

        public bool IsEmpty
        {
            // Null and empty content both count as empty.
            get { return string.IsNullOrEmpty(this.Content); }
        }

        public string Extension
        {
            get { return this.Type == DescType.Html ? ".html" : ".txt"; }
        }

        public void SaveToFile(string filePath)
        {
            File.WriteAllText(filePath, this.Content, Encoding.UTF8);
        }
    }
}
