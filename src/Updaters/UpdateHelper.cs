/*
 * Runs an update through an IUpdater, either silently with Updater or as a dialog with UpdateForm.
 * Update and UpdateWithUi set IsBusy around a shared private Update. That method fills a missing
 * target directory and local version from the running executable, forwards the updater's log
 * events into this logger, starts the updater and calls EnableWait on the result before returning
 * it.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using X.CommLib.Logs;
    using X.CommLib.Miscellaneous;
    using X.CommLib.Ziper;

    public class UpdateHelper : NormalLogginger
    {
        public bool IsBusy { get; private set; }

        public static Version GetFileVersion(string appPath)
        {
            return ProductAppInfo.GetFileVersion(appPath);
        }

        public string GetCurrentAppPath()
        {
            // Application.ExecutablePath is the full path of the executable that started the
            // process, including its file name.
            return Application.ExecutablePath;
        }
        public string GetCurrentDirectory()
        {
            return Path.GetDirectoryName(GetCurrentAppPath());
        }
        public Version GetCurrentVersion()
        {
            return GetFileVersion(this.GetCurrentAppPath());
        }

        /// <summary>
        /// 更新
        /// </summary>
        public UpdateResult Update(string indexUrl, string target = null, Version localVersion = null)
        {
            try
            {
                // IsBusy is set inside the try so the finally clears it even when the update
                // throws.
                IsBusy = true;
                IUpdater updater = new Updater();
                return Update(updater, indexUrl, target, localVersion);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 显示对话框的方式进行更新
        /// </summary>
        public UpdateResult UpdateWithUi(string indexUrl, string target = null, Version localVersion = null)
        {
            try
            {
                IsBusy = true;
                IUpdater updater = new UpdateForm();
                return Update(updater, indexUrl, target, localVersion);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private UpdateResult Update(IUpdater updater, string indexUrl, string target, Version localVersion)
        {
            // Both null and empty strings fall back to the running executable's directory.
            if (string.IsNullOrEmpty(target))
            {
                target = GetCurrentDirectory();
            }
            // Without a given version, the running executable's file version is compared against
            // the remote package.
            if (localVersion == null)
            {
                localVersion = this.GetCurrentVersion();
            }

            updater.IndexUrl = indexUrl;
            updater.Target = target;
            updater.LocalVersion = localVersion;
            // Each call builds a new updater, so this handler is attached only once per updater.
            updater.OnLogginEvent += (sender, args) => this.PostLoggingMessage(args);

            var result = updater.Start();
            result.EnableWait(0, 15);
            return result;
        }

    }
}
