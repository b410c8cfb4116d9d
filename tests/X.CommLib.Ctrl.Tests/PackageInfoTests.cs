/*
 * Round-trip tests for the package index. A fully set PackageInfo saved to a file must load back
 * the same both through LoadConfig and from the raw XML text. Unset values and missing elements
 * must come back as fixed defaults.
 */
namespace X.CommLib.Ctrl.Tests
{
    using System;
    using System.IO;
    using X.CommLib.Ctrl.Updaters;
    using Xunit;

    public class PackageInfoTests
    {
        [Fact]
        public void SavedIndexLoadsBackFromFileAndString()
        {
            var saved = new PackageInfo("demo", new Version(1, 2, 3))
            {
                StorePath = "Files",
                RunAfterUpdate = "after.exe",
                RunBeforeUpdate = "before.exe",
                Description = new Description(Description.DescType.Html, "<p>new</p>"),
                ForceUpdate = false,
                WebLink = "http://localhost/"
            };
            // A temp file holds the saved index and is deleted before the asserts, so a failing
            // assert leaves nothing behind.
            var file = Path.GetTempFileName();
            saved.SaveConfig(file);
            var fromFile = new PackageInfo();
            fromFile.LoadConfig(file);
            var fromString = new PackageInfo();
            fromString.Load(File.ReadAllText(file));
            File.Delete(file);

            // Loaded objects are compared with the saved one through ToString, which relies on
            // ToString listing the property values, as this Name check shows for one of them.
            Assert.Contains("Name: demo", saved.ToString());
            foreach (var loaded in new[] { fromFile, fromString })
            {
                Assert.Equal(saved.ToString(), loaded.ToString());
                Assert.Equal(saved.PubDate, loaded.PubDate);
                Assert.Equal(Description.DescType.Html, loaded.Description.Type);
                Assert.Equal("<p>new</p>", loaded.Description.Content);
            }
        }

        [Fact]
        public void UnsetValuesSaveAndMissingElementsLoadAsDefaults()
        {
            var file = Path.GetTempFileName();
            // A null version must still save and load without error, keeping the name and giving
            // an empty description.
            new PackageInfo("demo", null).SaveConfig(file);
            var unset = new PackageInfo();
            unset.LoadConfig(file);
            File.Delete(file);
            Assert.Equal("demo", unset.Name);
            Assert.True(unset.Description.IsEmpty);

            var sparse = new PackageInfo();
            // The sparse index has an empty Version element and no other fields besides Name; the
            // asserts fix the defaults as a null version, the default date, an empty
            // RunBeforeUpdate, ForceUpdate true and an empty text description.
            sparse.Load("<UpdateGroupVersion><Name>demo</Name><Version /></UpdateGroupVersion>");
            Assert.Equal("demo", sparse.Name);
            Assert.Null(sparse.Version);
            Assert.Equal(default(DateTime), sparse.PubDate);
            Assert.Equal("", sparse.RunBeforeUpdate);
            Assert.True(sparse.ForceUpdate);
            Assert.Equal(Description.DescType.Text, sparse.Description.Type);
            Assert.True(sparse.Description.IsEmpty);
        }
    }
}
