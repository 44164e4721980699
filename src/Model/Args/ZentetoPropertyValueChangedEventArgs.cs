/*
 * Extends the standard property-changed notification with the value before and after the change.
 */
using System.ComponentModel;

namespace Zenteto.CommonModelLibrary.Model.Args
{
    public class ZentetoPropertyValueChangedEventArgs : PropertyChangedEventArgs
    {
        public readonly object OldValue;
        public readonly object NewValue;

        public ZentetoPropertyValueChangedEventArgs(string propertyName, object old_value, object new_value)
            : base(propertyName)
        {
            this.OldValue = old_value;
            this.NewValue = new_value;
        }

        /// <summary>
        /// Renders as name, old and new value, e.g. "Speed, 10 -&gt; 20".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, {1} -> {2}", this.PropertyName, this.OldValue, this.NewValue);
        }
    }
}
