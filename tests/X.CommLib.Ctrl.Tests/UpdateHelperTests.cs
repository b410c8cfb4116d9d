/*
 * End-to-end tests for UpdateHelper that use a local file: URL as the update site. Each test
 * builds, under a random temp root, gzip files and an index for version 2.0, plus a target folder
 * where one file matches, one differs and one is missing. The tests then check which files are
 * fetched, what is logged, how failures are cleaned up and how StartUpdateApp applies the result.
 * Dispose removes the whole temp root after each test.
 */
namespace X.CommLib.Ctrl.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using X.CommLib.Ctrl.Updaters;
    using X.CommLib.Ziper;
    using Xunit;

    public class UpdateHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own random
        /// folder and tests share no files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Collects every log message from helpers made by Helper, so tests can assert on message
        /// text.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public void Dispose()
        {
            if (Directory.Exists(this._root))
            {
                Directory.Delete(this._root, true);
            }
        }

        [Fact]
        public void GetFileVersionGivesTheLibraryFileVersion()
        {
            var library = typeof(UpdateHelper).Assembly;
            var version = library.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            // The version read from the file's resource must match the AssemblyFileVersion
            // attribute of the same assembly.
            Assert.Equal(new Version(version), UpdateHelper.GetFileVersion(library.Location));
        }

        [Fact]
        public void UpdateDownloadsChangedAndMissingFilesThenStartUpdateAppAppliesThem()
        {
            // Local 1.0 against served 2.0 forces an update.
            var result = this.Helper().Update(this.Serve(), this.Target(""), new Version(1, 0));

            Assert.True(result.NeedUpdate);
            Assert.Equal(new[] { "b.txt", "sub/c.txt" }, Files(result.Source));
            Assert.Equal("new b.txt", File.ReadAllText(Path.Combine(result.Source, "b.txt")));
            Assert.Contains("共有2个文件需要更新", this._log);
            Assert.Contains(this._log, message => message.StartsWith("数据下载完成"));
            result.StartUpdateApp();
            // After applying, the target holds all three files with the new content, and the first
            // Clean directory is gone.
            Assert.Equal(new[] { "a.txt", "b.txt", "sub/c.txt" }, Files(this.Target("")));
            Assert.All(Files(this.Target("")), name => Assert.Equal("new " + name, File.ReadAllText(this.Target(name))));
            Assert.False(Directory.Exists(result.Clean[0]));
        }

        [Fact]
        public void UpdateIsNotNeededWhenLocalVersionIsNotOlder()
        {
            // A local version equal to the served 2.0 must stop before any file is downloaded.
            var result = this.Helper().Update(this.Serve(), this.Target(""), new Version(2, 0));

            Assert.False(result.NeedUpdate);
            Assert.Contains("不需要进行更新", this._log);
            Assert.DoesNotContain(this._log, message => message.StartsWith("下载完成"));
        }

        [Fact]
        public void UpdateFailureIsLoggedCleanedUpAndThrown()
        {
            // The served index names a pre-update program, setup.exe, that is never created.
            var index = this.Serve("setup.exe");

            // An index URL that does not exist must raise a WebException after the failure message
            // is logged.
            Assert.ThrowsAny<WebException>(() => this.Helper().Update(index + ".none", this.Target(""), new Version(1, 0)));
            Assert.Contains(this._log, message => message.StartsWith("更新失败"));
            // With the real index the data downloads, and the test then expects
            // FileNotFoundException for the absent setup.exe.
            Assert.Throws<FileNotFoundException>(() => this.Helper().Update(index, this.Target(""), new Version(1, 0)));
            // The data folder is taken from the text after the full-width colon in the last
            // data-download log line, and the failed run must have deleted it.
            var dataDirectory = this._log.Last(message => message.StartsWith("数据下载完成")).Split('：')[1];
            Assert.False(Directory.Exists(dataDirectory));
        }

        [Fact]
        public void WebDownloadClientThrowsOnMissingAddressAndWritesPresentFile()
        {
            var index = this.Serve();
            var file = Path.Combine(this._root, "copy.xml");
            using (var client = new WebDownloadClient())
            {
                // A missing file: address must throw, while an existing one returns true and
                // copies the content.
                Assert.ThrowsAny<Exception>(() => client.Download(index + ".none", file));
                Assert.True(client.Download(index, file));
                // The download is repeated under a Windows Forms synchronization context, as on a
                // UI thread, and must still finish; the context is cleared in finally so later
                // tests run without it.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                try
                {
                    Assert.True(client.Download(index, file));
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(null);
                }
            }
            Assert.Equal(File.ReadAllText(new Uri(index).LocalPath), File.ReadAllText(file));
        }

        [Fact]
        public void UpdateWithUiRunsTheUpdateBehindTheDialog()
        {
            var result = this.Helper().UpdateWithUi(this.Serve(), this.Target(""), new Version(1, 0));

            Assert.True(result.NeedUpdate);
            Assert.Equal(new[] { "b.txt", "sub/c.txt" }, Files(result.Source));
            Assert.Contains("共有2个文件需要更新", this._log);
            // StartUpdateApp is not called here, so the test deletes the Clean directories itself.
            result.Clean.ToList().ForEach(directory => Directory.Delete(directory, true));
        }

        private static IEnumerable<string> Files(string directory)
        {
            // Gives each file's path relative to the folder, in sorted order, so sets of files can
            // be compared as sequences.
            return Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Select(file => file.Substring(directory.Length + 1)).OrderBy(name => name);
        }

        private UpdateHelper Helper()
        {
            var helper = new UpdateHelper();
            helper.OnLogginEvent += (sender, args) => this._log.Add(args.Message);
            return helper;
        }

        private string Target(string name)
        {
            // An empty name gives the target folder itself.
            return Path.Combine(this._root, "target", name);
        }

        /// <summary>
        /// Serves version 2.0 of a.txt, b.txt and sub/c.txt (content "new " + name) at _root/site;
        /// the target holds a.txt current, b.txt changed and lacks sub/c.txt.
        /// </summary>
        private string Serve(string runBeforeUpdate = "")
        {
            var site = Path.Combine(this._root, "site");
            var items = new[] { "a.txt", "b.txt", "sub/c.txt" }.Select(name =>
            {
                // Each file holds "new " plus its name, so a.txt holds "new a.txt"; the hash is
                // the MD5 of this uncompressed content, which is what FileFiltrator compares with
                // the target file.
                var content = Encoding.UTF8.GetBytes("new " + name);
                var stored = Path.Combine(site, "Files", name);
                Directory.CreateDirectory(Path.GetDirectoryName(stored));
                using (var gzip = new GZipStream(File.Create(stored), CompressionMode.Compress))
                {
                    gzip.Write(content, 0, content.Length);
                }
                return new FileItem { Name = name, Hash = BitConverter.ToString(MD5.Create().ComputeHash(content)).Replace("-", "") };
            }).ToArray();
            var package = new Package
            {
                Name = "demo",
                Version = new Version(2, 0),
                StorePath = "Files",
                RunBeforeUpdate = runBeforeUpdate,
                Description = new Description(Description.DescType.Text, "readme"),
                FileItems = items
            };
            // The index is saved as SRPUpdate.xml beside the Files folder, and its file: URL is
            // passed to the helper as the index URL.
            var index = Path.Combine(site, "SRPUpdate.xml");
            package.SaveConfig(index);
            Directory.CreateDirectory(this.Target(""));
            // These two writes set the expected download set to b.txt and sub/c.txt.
            File.WriteAllText(this.Target("a.txt"), "new a.txt");
            File.WriteAllText(this.Target("b.txt"), "old");
            return new Uri(index).AbsoluteUri;
        }
    }
}
