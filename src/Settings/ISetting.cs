/*
 * Contract for settings that track unsaved edits, announce each change, and can be saved or
 * reverted.
 */
namespace X.CommLib.Ctrl.Settings
{
    public delegate void SettingChangedEventHandler(object sender, SettingChangedEventArge e);

    public interface ISetting
    {
        bool HasModified { get; }

        event SettingChangedEventHandler OnSettingChangedEvent;

        void SaveSetting();

        void ResetSetting();
    }
}
