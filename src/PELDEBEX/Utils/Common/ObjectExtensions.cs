using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Property access by name, and the default-value test.
    /// </summary>
    public static class ObjectExtensions
    {
        public static object GetValue(this object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName).GetValue(obj);
        }

        /// <summary>
        /// A value of another type than the property (a string, say) is converted to it.
        /// </summary>
        public static void SetValue(this object obj, string propertyName, object value)
        {
            var property = obj.GetType().GetProperty(propertyName);
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }

            property.SetValue(obj, value);
        }

        public static bool IsDefault<T>(this T value)
        {
            return EqualityComparer<T>.Default.Equals(value, default);
        }
    }
}
