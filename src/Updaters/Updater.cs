/*
 * Performs one update pass. Start sets IsBusy and calls UpdateProcess, which loads the remote
 * package index from IndexUrl. FileFiltrator then decides from LocalVersion whether an update is
 * needed and which file items to take. The files download into a scratch folder and are unpacked
 * into a Files folder under a new temporary data directory, where the filtered index is also
 * saved. The returned UpdateResult says what to run and copy, and it lists the data directory in
 * Clean. Downloader and PackageBuilder log messages are forwarded through this logger, and
 * download progress is re-raised as OnDownloadProcessEvent. On failure, the data directory is
 * deleted and the exception is rethrown.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.IO;
    using System.Linq;
    using X.CommLib.Logs;
    using X.CommLib.Miscellaneous;
    using X.CommLib.Ziper;

    public class Updater : NormalLogginger, IUpdater
    {
        public string IndexUrl { get; set; }
        public bool IsBusy { get; private set; }
        public Version LocalVersion { get; set; }
        public string Target { get; set; }

        /// <summary>
        /// 下载文件进度信息
        /// </summary>
        public event EventHandler<DownloadProcessEventArgs> OnDownloadProcessEvent;

        /// <summary>
        /// 开始更新
        /// </summary>
        /// <returns></returns>
        public UpdateResult Start()
        {
            try
            {
                IsBusy = true;
                return this.UpdateProcess();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs an updater end to end with fixed settings and a no-op log handler, then launches
        /// the update app from the result.
        /// </summary>
        internal static void TestUpdater(IUpdater updater)
        {
            updater.IndexUrl = "http://203.0.113.10:280/Download/Test/packageDir/SRPUpdate.xml";
            updater.Target = @"e:\Develop\MyCodes\BeeX\Codes\PublishProcess\Files\1";
            updater.LocalVersion = null;
            updater.OnLogginEvent += (sender, args) => { };

            var result = updater.Start();
            result.EnableWait(0, 15);
            result.StartUpdateApp();
        }

        /// <summary>
        /// An empty app name returns an empty string, meaning nothing to run. Otherwise the name is
        /// resolved against dataDir: with dataDir "tmp\Files" and appName "setup.exe", the path is
        /// "tmp\Files\setup.exe". A missing file throws FileNotFoundException.
        /// </summary>
        private string BuildRunAppPath(string dataDir, string appName)
        {
            if (string.IsNullOrEmpty(appName))
            {
                return string.Empty;
            }
            var path = string.IsNullOrEmpty(dataDir) ? appName : Path.Combine(dataDir, appName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("升级程序不存在", path);
            }
            return path;
        }

        /// <summary>
        /// Downloads go to their own random temp folder, separate from dataDir. The finally deletes
        /// that folder whether download and unpacking succeed or throw, and only the unpacked files
        /// stay in dataDir.
        /// </summary>
        private void DownloadFiles(Package updatePackage, string dataDir, string baseUrl)
        {
            var tdir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                this.PostLoggingMessage("开始下载升级文件");
                var down = new Downloader(updatePackage);
                down.OnLogginEvent += (sender, args) => this.PostLoggingMessage(args);
                down.OnDownloadProcessEvent += (sender, args) => this.PostDownloadProcessEvent(args);
                down.Download(tdir, baseUrl);
                this.Unpackagefiles(tdir, dataDir, updatePackage.FileItems);
            }
            finally
            {
                if (!string.IsNullOrEmpty(tdir) && Directory.Exists(tdir))
                {
                    Directory.Delete(tdir, true);
                }
            }
        }

        private Package LoadRemotePackage(string indexPath)
        {
            var remotePackage = new Package();
            // The Uri constructor throws for a malformed IndexUrl, and that exception reaches the
            // catch in UpdateProcess.
            remotePackage.LoadConfig(new Uri(indexPath));
            this.PostLoggingMessage(string.Format("数据读取完成，远程版本：{0}", remotePackage.Version));
            return remotePackage;
        }

        private void PostDownloadProcessEvent(DownloadProcessEventArgs e)
        {
            // Copying the event to a local guards against a handler being removed between the null
            // check and Invoke.
            var tmp = this.OnDownloadProcessEvent;
            if (tmp == null)
            {
                return;
            }

            tmp.Invoke(this, e);
        }

        /// <summary>
        /// The readme is written under dataDir with a random name and the description's own
        /// extension, so it is deleted along with dataDir through Clean. An empty description
        /// writes nothing and returns an empty string.
        /// </summary>
        private string SaveReadme(string dataDir, Description description)
        {
            if (description.IsEmpty)
            {
                return string.Empty;
            }
            var filePath = Path.Combine(dataDir, string.Format("{0}{1}", Path.GetRandomFileName(), description.Extension));
            description.SaveToFile(filePath);
            return filePath;
        }

        private void SendBeginLoggingMessage()
        {
            // The four parts are joined with " # " into a single log entry.
            var msg = string.Join(" # ",
                "准备开始升级",
                string.Format("本地版本：{0}", LocalVersion),
                string.Format("更新文件索引：{0}", IndexUrl),
                string.Format("目标目录：{0}", Target)
                );
            this.PostLoggingMessage(msg);
        }

        /// <summary>
        /// Swallows any failure and returns false, so cleanup inside the catch of UpdateProcess
        /// cannot replace the exception being rethrown.
        /// </summary>
        private bool TryCleanDirectory(string directory)
        {
            try
            {
                if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Unpackagefiles(string source, string target, FileItem[] fileItems)
        {
            this.PostLoggingMessage("开始解包文件...");
            var upk = new PackageBuilder();
            upk.OnLogginEvent += (sender, args) => this.PostLoggingMessage(args);
            upk.UnpackFileItems(source, target, fileItems);
        }

        private UpdateResult UpdateProcess()
        {
            var indexPath = this.IndexUrl;
            // Each run uses a new random temporary data directory, so separate runs do not share
            // files.
            var dataDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var indexLocalPath = Path.Combine(dataDir, "SRPUpdate.xml");
            var packageFilesDir = Path.Combine(dataDir, "Files");

            var targetDirectory = this.Target;

            try
            {
                this.SendBeginLoggingMessage();

                var remotePackage = this.LoadRemotePackage(indexPath);

                var filter = new FileFiltrator(remotePackage, LocalVersion);
                // With no update needed, it returns a negative result before anything is
                // downloaded.
                if (!filter.NeedUpdate)
                {
                    this.PostLoggingMessage("不需要进行更新");
                    return new UpdateResult(false);
                }
                var downloadPackage = filter.GetNeedFileItems(targetDirectory);
                this.PostLoggingMessage(string.Format("共有{0}个文件需要更新", downloadPackage.Count));


                // The index URL itself is passed as the base URL for the file downloads.
                this.DownloadFiles(downloadPackage, packageFilesDir, indexPath);
                downloadPackage.SaveConfig(indexLocalPath);
                this.PostLoggingMessage(string.Format("数据下载完成，存储于：{0}", dataDir));

                // RunApp is resolved and checked for existence here, so a missing pre-update app
                // fails the run through the catch. AfterRunApp is passed on as it was read.
                return new UpdateResult(true)
                {
                    RunApp = BuildRunAppPath(packageFilesDir, downloadPackage.RunBeforeUpdate),
                    AfterRunApp = downloadPackage.RunAfterUpdate,
                    Source = packageFilesDir,
                    Target = targetDirectory,
                    ReadmePath = this.SaveReadme(dataDir, downloadPackage.Description),
                    WebLink = downloadPackage.WebLink,

                    Clean = new[] { dataDir }
                };
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace after logging
                // and cleanup.
                this.PostLoggingMessage(string.Format("更新失败，{0}", ex.Message), ex);
                TryCleanDirectory(dataDir);
                throw;
            }

        }
    }
}
