// Plain stand-in for the Silverlight runtime API: System.Windows.DependencyObject, holding a value
// per property.
using System.Collections.Generic;

namespace System.Windows
{
    public sealed class DependencyProperty
    {
        internal DependencyProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();

        public void SetValue(DependencyProperty dp, object value)
        {
            m_values[dp] = value;
        }

        /// <summary>The value set for the property, or its default when none was set.</summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            return m_values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }
    }
}
