/*
 * Contract for one update run: set the index URL, target and local version, then Start returns the
 * result.
 */
namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using X.CommLib.Logs;

    public interface IUpdater
    {
        string IndexUrl { get; set; }

        string Target { get; set; }

        Version LocalVersion { get; set; }

        event EventHandler<LoggingEventArgs> OnLogginEvent;

        UpdateResult Start();
    }
}
