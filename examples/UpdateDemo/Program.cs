/*
 * Checks an update index against a target directory, with or without a progress dialog, prints the
 * result, and applies the update only when one is needed.
 */
namespace UpdateDemo
{
    using System;
    using X.CommLib.Ctrl.Updaters;

    /// <summary>
    /// UpdateDemo.exe INDEX_URL TARGET_DIR [LOCAL_VERSION] [ui]
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var withUi = args[args.Length - 1] == "ui";
            // A third argument counts as a version only when it is not the ui flag; otherwise null
            // is passed, which the filter treats as always needing an update.
            var localVersion = args.Length > 2 && args[2] != "ui" ? new Version(args[2]) : null;
            var helper = new UpdateHelper();
            helper.OnLogginEvent += (sender, e) => Console.WriteLine(e.Message);

            var result = withUi ? helper.UpdateWithUi(args[0], args[1], localVersion) : helper.Update(args[0], args[1], localVersion);
            Console.WriteLine("NeedUpdate: {0}, Source: {1}", result.NeedUpdate, result.Source);
            if (result.NeedUpdate)
            {
                result.StartUpdateApp();
            }
        }
    }
}
