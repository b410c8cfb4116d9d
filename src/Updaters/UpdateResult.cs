/*
 * Describes a finished update check and applies it. StartUpdateApp may wait, may run a pre-update
 * program, then copies every file under Source into Target, keeping subfolders and overwriting. It
 * may then start a program from Target, and finally deletes each directory listed in Clean.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    public class UpdateResult
    {
        private TimeSpan _delay = TimeSpan.Zero;
        /// <summary>
        /// By default there is no delay and the pre-update program is waited on without limit;
        /// EnableWait(3, 10) instead sleeps 3 seconds and waits at most 10000 ms.
        /// </summary>
        private int _timeoutMilliseconds = Timeout.Infinite;

        public UpdateResult(bool needUpdate)
        {
            this.NeedUpdate = needUpdate;
        }

        public bool NeedUpdate { get; private set; }

        public string RunApp { get; set; }

        public string AfterRunApp { get; set; }

        public string Source { get; set; }

        public string Target { get; set; }

        public string ReadmePath { get; set; }

        public string WebLink { get; set; }

        public string[] Clean { get; set; }

        public void EnableWait(int delaySeconds, int timeoutSeconds)
        {
            this._delay = TimeSpan.FromSeconds(delaySeconds);
            this._timeoutMilliseconds = timeoutSeconds * 1000;
        }

        /// <summary>
        /// 运行升级程序，复制新文件到目标目录，再运行更新后程序
        /// </summary>
        public void StartUpdateApp()
        {
            if (!this.NeedUpdate)
            {
                return;
            }
            Thread.Sleep(this._delay);
            if (!string.IsNullOrEmpty(this.RunApp))
            {
                using (var process = Process.Start(this.RunApp))
                {
                    // When the timeout passes, the wait simply ends and copying goes on while the
                    // program may still run.
                    process.WaitForExit(this._timeoutMilliseconds);
                }
            }
            foreach (var file in Directory.GetFiles(this.Source, "*", SearchOption.AllDirectories))
            {
                var targetFile = Path.Combine(this.Target, file.Substring(this.Source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                File.Copy(file, targetFile, true);
            }
            if (!string.IsNullOrEmpty(this.AfterRunApp))
            {
                Process.Start(Path.Combine(this.Target, this.AfterRunApp));
            }
            foreach (var directory in this.Clean)
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
