/*
 * Reads a file's version resource into a four-part Version, so major 1, minor 2, build 3, private
 * 4 gives 1.2.3.4.
 */
namespace X.CommLib.Miscellaneous
{
    using System;
    using System.Diagnostics;

    public static class ProductAppInfo
    {
        public static Version GetFileVersion(string appPath)
        {
            var info = FileVersionInfo.GetVersionInfo(appPath);
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }
    }
}
