/*
 * Stores values by name and raises a property-changed event on every write, even when the stored
 * value is unchanged; CopyTo replays each entry through the target's SetValue, so the target's
 * listeners hear every name.
 */
namespace X.CommLib.Miscellaneous
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public class ValuesCore
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler OnPropertyValueChangedEvent;

        public void SetValue(string name, object value)
        {
            this._values[name] = value;
            var tmp = this.OnPropertyValueChangedEvent;
            if (tmp != null)
            {
                tmp.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            object value;
            // A missing name returns defaultValue, but a stored value of another type throws
            // InvalidCastException on the cast instead of falling back.
            return this._values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        public void CopyTo(ValuesCore target)
        {
            foreach (var pair in this._values)
            {
                target.SetValue(pair.Key, pair.Value);
            }
        }

        public void CleanValues()
        {
            this._values.Clear();
        }

        public bool HasValues()
        {
            return this._values.Count > 0;
        }
    }
}
