/*
 * Holds an update package's metadata and round-trips it through XML under a root element named
 * UpdateGroupVersion. SaveConfig writes the root and leaves the child elements to WriteConfig.
 * Every Load and LoadConfig overload ends in Load(Stream), whether the source is a URL, a byte
 * array, a string or a file. Load(Stream) parses without DTDs, selects the root and passes it to
 * ReadConfig. WriteConfig and ReadConfig are virtual and must use the same element names, or saved
 * values will not load back.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using X.CommLib.Miscellaneous;
    using X.CommLib.Xml;
    using X.CommLib.Ziper;

    public class PackageInfo
    {
        /// <summary>
        /// Chains to the parameterless constructor so its defaults are set before name and version.
        /// </summary>
        public PackageInfo(string name, Version ver)
            : this()
        {
            this.Name = name;
            this.Version = ver;
        }

        /// <summary>
        /// The non-null Description default matters because WriteConfig reads Description.Type and
        /// Content with no null check.
        /// </summary>
        public PackageInfo()
        {
            this.PubDate = DateTime.Now;
            ForceUpdate = true;
            this.Description = new Description(Description.DescType.Text, string.Empty);
        }

        public string Name { get; set; }
        public string StorePath { get; set; }

        public Version Version { get; set; }
        public DateTime PubDate { get; set; }

        public string RunAfterUpdate { get; set; }

        public Description Description { get; set; }

        public bool ForceUpdate { get; set; }


        public string WebLink { get; set; }
        public string RunBeforeUpdate { get; set; }

        /// <summary>
        /// XmlWriter.Create creates or overwrites the file at filePath, and disposing the writer
        /// flushes and closes it.
        /// </summary>
        public void SaveConfig(string filePath)
        {
            using (var writer = XmlWriter.Create(filePath))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("UpdateGroupVersion");
                this.WriteConfig(writer);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        public override string ToString()
        {
            return new ObjectDetailOutput(this).ToString();
        }
        /// <summary>
        /// DownloadData reads the whole response into memory before parsing starts.
        /// </summary>
        public void LoadConfig(Uri url)
        {
            using (var client = new WebClient())
            {
                var datas = client.DownloadData(url);
                this.Load(datas);
            }
        }

        public void Load(byte[] datas)
        {
            using (var stream = new MemoryStream(datas))
            {
                this.Load(stream);
            }
        }

        public void Load(string content)
        {
            // Converts the string to UTF-8 bytes, so it takes the same parsing path as downloaded
            // data.
            this.Load(Encoding.UTF8.GetBytes(content));
        }
        public void Load(Stream stream)
        {
            // DTD processing is prohibited, so a document containing a DOCTYPE raises an
            // XmlException. With no resolver, no external resources are fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var xmlReader = XmlReader.Create(stream, settings))
            {
                var doc = new XPathDocument(xmlReader);
                // SelectSingleNode returns null when the document root is not UpdateGroupVersion,
                // and that null is passed to ReadConfig.
                var navigator = doc.CreateNavigator().SelectSingleNode("UpdateGroupVersion");
                this.ReadConfig(navigator);
            }
        }

        public void LoadConfig(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                this.Load(stream);
            }
        }


        /// <summary>
        /// Each read supplies a fallback value. ForceUpdate falls back to true, matching the
        /// constructor default, while Version falls back to null.
        /// </summary>
        protected virtual void ReadConfig(XPathNavigator navigator)
        {
            var reader = new XmlValueReader(navigator, null);
            this.Name = reader.ReadNodeString("Name", "");
            this.Version = reader.ReadNodeValue<Version>("Version", null);
            this.PubDate = reader.ReadNodeValue<DateTime>("PubDate", default(DateTime));
            this.StorePath = reader.ReadNodeString("StorePath", "");
            this.RunAfterUpdate = reader.ReadNodeString("RunAfterUpdate", "");
            this.RunBeforeUpdate = reader.ReadNodeString("RunBeforeUpdate", "");
            this.Description = this.ReadConfigDescription(navigator);
            this.WebLink = reader.ReadNodeString("WebLink", "");
            this.ForceUpdate = reader.ReadNodeValue("ForceUpdate", true);
        }

        /// <summary>
        /// Combines the Description element's text with its DescType attribute, which falls back to
        /// Text.
        /// </summary>
        private Description ReadConfigDescription(XPathNavigator navigator)
        {
            var reader = new XmlValueReader(navigator, null);
            var content = reader.ReadNodeString("Description", "");
            var type = reader.ReadAttributeValue<Description.DescType>("Description", "DescType", Description.DescType.Text);
            return new Description(type, content);
        }

        protected virtual void WriteConfig(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
            // Formatting with "{0}" turns a null Version into an empty string, where calling
            // Version.ToString() would throw.
            writer.WriteElementString("Version", string.Format("{0}", Version));
            // The "o" round-trip format keeps full tick precision and the DateTimeKind, so PubDate
            // can be read back unchanged.
            writer.WriteElementString("PubDate", PubDate.ToString("o"));
            writer.WriteElementString("StorePath", StorePath);

            writer.WriteElementString("RunAfterUpdate", RunAfterUpdate);
            writer.WriteElementString("RunBeforeUpdate", RunBeforeUpdate);

            writer.WriteStartElement("Description");
            // The enum is written by name so ReadAttributeValue<Description.DescType> can read it
            // back.
            writer.WriteAttributeString("DescType", string.Format("{0}", this.Description.Type));
            writer.WriteValue(this.Description.Content);
            writer.WriteEndElement();
            writer.WriteElementString("ForceUpdate", ForceUpdate.ToString());
            writer.WriteElementString("WebLink", WebLink);
        }
    }
}
