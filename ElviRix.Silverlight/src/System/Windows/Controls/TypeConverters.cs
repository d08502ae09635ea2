using System;
using System.ComponentModel;

namespace System.Windows.Controls
{
    /// <summary>
    /// This class provides many traditional TypeConverter implementations so that 
    /// our TypeConverter implementations can derive from it and only override the 
    /// things that they need to differ in. TypeConverter would work equally well, 
    /// however, when we would compose it, we would have to implement every method 
    /// and pass it to our composed TypeConverter. In these case we can simply 
    /// construct an "override" TypeConverter implementation on the fly and allow 
    /// it to defer the rest of the implementation to us’ll We can pass our constructed 
    /// TypeConverter to our "real" TypeConverter and that TypeConverter will do all the 
    /// rest of the work ensuring we don’t have to implement the more uninteresting 
    /// parts of the implementation.
    /// </summary>
    internal static class TypeConverters
    {
        #region TypeConverter
        /// <summary>
        /// Called to determine if this converter instance can convert to a type.
        /// </summary>
        /// <typeparam name="T">The source type.</typeparam>
        /// <param name="destinationType">The type being converted to.</param>
        /// <returns>A value indicating whether conversion is possible.</returns>
        internal static bool CanConvertTo<T>(Type destinationType)
        {
            // Null is rejected before any type test.
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            // Always return true for strings to call ToString() (even if ToString() returns null.
            return (destinationType == typeof(string)) || destinationType.IsAssignableFrom(typeof(T));
        }

        /// <summary>
        /// Converts the given value object to the destination type.
        /// </summary>
        /// <param name="converter">The TypeConverter.</param>
        /// <param name="value">The value to convert.</param>
        /// <param name="destinationType">The type to convert the value to.</param>
        /// <returns>The value if it is assignable to the destinationType, or null for a null value and a reference type.</returns>
        internal static object ConvertTo(TypeConverter converter, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            // A null value converts to null only for reference types; a value type would need a
            // default the converter cannot choose.
            if ((value == null) && !destinationType.IsValueType)
            {
                return null;
            }
            else if ((value != null) && destinationType.IsAssignableFrom(value.GetType()))
            {
                // No real conversion happens; the value is returned as it is when it already fits.
                return value;
            }
            else
            {
                // Anything else, including null to a value type, is not supported.
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
