/*
 * Decides whether a remote package is newer than the local version, and narrows its file list to
 * the files whose local copy is missing or whose MD5 differs from the listed hash.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;

    public class FileFiltrator
    {
        private readonly Package _remote;
        private readonly Version _localVersion;

        public FileFiltrator(Package remote, Version localVersion)
        {
            this._remote = remote;
            this._localVersion = localVersion;
        }

        public bool NeedUpdate
        {
            // A null local version always needs an update; otherwise only a strictly greater
            // remote version does, so 2.0 against 2.0 gives false.
            get { return this._localVersion == null || this._remote.Version > this._localVersion; }
        }

        public Package GetNeedFileItems(string targetDirectory)
        {
            var package = new Package();
            foreach (var property in typeof(PackageInfo).GetProperties())
            {
                // Copies the public properties declared on PackageInfo, which leaves FileItems to
                // be set, filtered, on the next line.
                property.SetValue(package, property.GetValue(this._remote, null), null);
            }
            package.FileItems = this._remote.FileItems.Where(item => !IsSameFile(Path.Combine(targetDirectory, item.Name), item.Hash)).ToArray();
            return package;
        }

        private static bool IsSameFile(string filePath, string hash)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                var fileHash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                return string.Equals(fileHash, hash, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
