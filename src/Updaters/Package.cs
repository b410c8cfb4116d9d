/*
 * A package's metadata plus its file list: after the base class handles the shared fields,
 * FileItems are read from and written to FileItems/FileItem elements, each with Name and Hash
 * children.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using X.CommLib.Xml;
    using X.CommLib.Ziper;

    public class Package : PackageInfo
    {
        /// <summary>
        /// Starts as an empty array, so Count and loops work before any config is read.
        /// </summary>
        public FileItem[] FileItems { get; set; } = new FileItem[0];

        public int Count
        {
            get { return this.FileItems.Length; }
        }

        protected override void ReadConfig(XPathNavigator navigator)
        {
            base.ReadConfig(navigator);
            this.FileItems = navigator.Select("FileItems/FileItem").Cast<XPathNavigator>().Select(node =>
            {
                var reader = new XmlValueReader(node, null);
                // A missing or empty Name or Hash element reads as an empty string, not null.
                return new FileItem { Name = reader.ReadNodeString("Name", ""), Hash = reader.ReadNodeString("Hash", "") };
            }).ToArray();
        }

        protected override void WriteConfig(XmlWriter writer)
        {
            base.WriteConfig(writer);
            writer.WriteStartElement("FileItems");
            foreach (var item in this.FileItems)
            {
                writer.WriteStartElement("FileItem");
                writer.WriteElementString("Name", item.Name);
                writer.WriteElementString("Hash", item.Hash);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
