/*
 * Tests that a Setting stages values and announces each change by name, copying them into its
 * backing ValuesCore only on Apply and discarding them on ResetSetting.
 */
namespace X.CommLib.Ctrl.Tests
{
    using System.Collections.Generic;
    using X.CommLib.Ctrl.Settings;
    using X.CommLib.Miscellaneous;
    using Xunit;

    public class SettingTests
    {
        [Fact]
        public void SettingStagesChangesUntilApplyOrReset()
        {
            var changed = new List<string>();
            var inner = new ValuesCore();
            var setting = new Setting(inner);
            setting.OnSettingChangedEvent += (sender, e) => changed.Add(e.SettingName);
            setting.SetValue("A", 1);
            setting.SetValue("B", "b");
            Assert.Equal(new[] { "A", "B" }, changed);
            Assert.True(setting.HasModified);
            setting.Apply();
            Assert.False(setting.HasModified);
            // After Apply the values are visible in the inner store and nothing is pending.
            Assert.Equal(1, inner.GetValue("A", 0));
            Assert.Equal("b", inner.GetValue("B", ""));
            setting.SetValue("A", 2);
            // The value 2 staged after Apply is dropped by the reset, so the inner store keeps 1.
            setting.ResetSetting();
            Assert.False(setting.HasModified);
            Assert.Equal(1, inner.GetValue("A", 0));

            changed.Clear();
            // A Setting built without a store still raises change events in call order, and
            // SaveSetting clears its pending state.
            var notified = new Setting();
            notified.OnSettingChangedEvent += (sender, e) => changed.Add(e.SettingName);
            notified.SetValue("A", 1);
            notified.SetValue("B", 2);
            Assert.Equal(new[] { "A", "B" }, changed);
            notified.SaveSetting();
            Assert.False(notified.HasModified);
        }
    }
}
