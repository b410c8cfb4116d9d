/*
 * Setting wraps an inner ValuesCore: change notifications from the base ValuesCore are re-raised
 * as OnSettingChangedEvent, HasModified reports HasValues(), Apply and SaveSetting pass values to
 * the inner core with CopyTo and then call CleanValues, and ResetSetting only calls CleanValues.
 */
using System;

namespace X.CommLib.Ctrl.Settings
{
    using X.CommLib.Miscellaneous;

    public class Setting : ValuesCore, ISetting
    {
        private readonly ValuesCore _innerValuesCore;

        /// <summary>
        /// Wraps a fresh ValuesCore, so Apply copies into a core that nothing outside this instance
        /// holds.
        /// </summary>
        public Setting()
            : this(new ValuesCore())
        {
        }

        public Setting(ValuesCore innerValuesCore)
        {
            _innerValuesCore = innerValuesCore;
            // Forwards each base property change with this instance as sender, and the property
            // name becomes SettingName.
            base.OnPropertyValueChangedEvent += (sender, e) =>
            {
                // Reading the event into a local means a handler removed by another thread between
                // the null check and Invoke cannot cause a null call.
                var tmp = this.OnSettingChangedEvent;
                if (tmp == null)
                {
                    return;
                }
                tmp.Invoke(this, new SettingChangedEventArge(e.PropertyName));
            };
        }

        public void Apply()
        {
            // CopyTo runs before CleanValues so the values reach the inner core before this
            // instance clears them.
            this.CopyTo(_innerValuesCore);
            CleanValues();
        }
        public bool HasModified
        {
            get { return HasValues(); }
        }

        public event SettingChangedEventHandler OnSettingChangedEvent;

        public void SaveSetting()
        {
            Apply();
        }
        public void ResetSetting()
        {
            CleanValues();
        }
    }

    public class SettingChangedEventArge : EventArgs
    {
        public string SettingName { get; set; }
        public SettingChangedEventArge(string settingName)
        {
            SettingName = settingName;
        }
    }
    
}
