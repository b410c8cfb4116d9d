/*
 * Unpacks gzip-compressed files named by a file list from a source folder into a target folder,
 * creating subfolders as needed and logging each item once it is written.
 */
namespace X.CommLib.Ziper
{
    using System.IO;
    using System.IO.Compression;
    using X.CommLib.Logs;

    public class PackageBuilder : NormalLogginger
    {
        public void UnpackFileItems(string source, string target, FileItem[] fileItems)
        {
            Directory.CreateDirectory(target);
            foreach (var item in fileItems)
            {
                var fileName = Path.Combine(target, item.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // The source and target share the item's relative name, and File.Create overwrites
                // an existing target file.
                using (var input = new GZipStream(File.OpenRead(Path.Combine(source, item.Name)), CompressionMode.Decompress))
                using (var output = File.Create(fileName))
                {
                    input.CopyTo(output);
                }
                this.PostLoggingMessage(string.Format("解包完成：{0}", item.Name));
            }
        }
    }
}
