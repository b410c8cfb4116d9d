/*
 * Formats an object as one "Name: value" line per readable public property, read by reflection on
 * each ToString call.
 */
namespace X.CommLib.Miscellaneous
{
    using System.Text;

    public class ObjectDetailOutput
    {
        private readonly object _target;

        public ObjectDetailOutput(object target)
        {
            this._target = target;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var property in this._target.GetType().GetProperties())
            {
                // Indexers are skipped because they cannot be read without arguments; a null value
                // prints as nothing after the colon.
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    builder.AppendLine(string.Format("{0}: {1}", property.Name, property.GetValue(this._target, null)));
                }
            }
            return builder.ToString();
        }
    }
}
