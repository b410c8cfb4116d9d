/*
 * Fetches every file in a package's list from a base URL into a local directory, using one
 * download client per file. Each file raises progress events carrying its name and percentage, and
 * a log message once it is written. Names may contain subfolders, which are created first.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.IO;
    using X.CommLib.Logs;

    public class Downloader : NormalLogginger
    {
        private readonly Package _package;

        public Downloader(Package package)
        {
            this._package = package;
        }

        public event EventHandler<DownloadProcessEventArgs> OnDownloadProcessEvent;

        public void Download(string directory, string baseUrl)
        {
            foreach (var item in this._package.FileItems)
            {
                var fileName = Path.Combine(directory, item.Name);
                var address = new Uri(new Uri(baseUrl), string.Format("{0}/{1}", this._package.StorePath, item.Name).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                using (var client = new WebDownloadClient())
                {
                    client.DownloadProgressChanged += (sender, e) => this.PostDownloadProcessEvent(new DownloadProcessEventArgs(item.Name, e.ProgressPercentage));
                    client.Download(address.AbsoluteUri, fileName);
                }
                this.PostLoggingMessage(string.Format("下载完成：{0}", item.Name));
            }
        }

        private void PostDownloadProcessEvent(DownloadProcessEventArgs e)
        {
            var tmp = this.OnDownloadProcessEvent;
            if (tmp != null)
            {
                tmp.Invoke(this, e);
            }
        }
    }

    public class DownloadProcessEventArgs : EventArgs
    {
        public DownloadProcessEventArgs(string fileName, int progressPercentage)
        {
            this.FileName = fileName;
            this.ProgressPercentage = progressPercentage;
        }

        public string FileName { get; private set; }

        public int ProgressPercentage { get; private set; }
    }
}
