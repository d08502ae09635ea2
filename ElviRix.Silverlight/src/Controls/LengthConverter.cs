using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Provides a length converter.
    /// </summary>
    public class LengthConverter : TypeConverter
    {
        // Caches Unit => Pixel conversions
        private static Dictionary<string, double> UnitToPixelConversions =
            new Dictionary<string, double>(4) 
            {
                { "px", 1.0 },
                { "in", 96.0 }, // 1 Inch     = 96 Pixels
                { "cm", 37.795275590551178 }, // 1 Centimeter = 96/2.54 Pixels
                { "pt", 1.3333333333333333 }, // 1 Point      = 96/72 Pixels
            };

        /// <summary>
        /// Determines whether this converter can convert an object of
        /// the specified type to the type of this converter.
        /// </summary>
        /// <param name="typeDescriptorContext">
        /// The type descriptor through which additional context information
        /// can be provided.
        /// </param>
        /// <param name="sourceType">The type to convert.</param>
        /// <returns>
        /// A value indicating whether this converter can convert from the
        /// specified type.
        /// </returns>
        public override bool CanConvertFrom(
            ITypeDescriptorContext typeDescriptorContext, Type sourceType)
        {
            // Every numeric type and string are accepted; the actual parsing happens in
            // ConvertFrom.
            switch (Type.GetTypeCode(sourceType))
            {
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.String:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Attempts to convert a value to the type that this converter 
        /// handles.
        /// </summary>
        /// <param name="typeDescriptorContext">
        /// The type descriptor through which additional context information
        /// can be provided.
        /// </param>
        /// <param name="cultureInfo">
        /// Culture into which to convert.
        /// </param>
        /// <param name="source">
        /// Source value to convert.
        /// </param>
        /// <returns>Value converted to double.</returns>
        public override object ConvertFrom(
           ITypeDescriptorContext typeDescriptorContext,
           CultureInfo cultureInfo, 
           object source)
        {
            string s = source as string;
            if (s != null)
            {
                // "Auto" matches in any letter case and becomes NaN, which ConvertTo turns back
                // into "Auto".
                if (string.Compare(s, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return double.NaN;
                }
                else
                {
                    string value = s;
                    double multiplier = 1.0;
                    // Suffixes are matched with case, so "2IN" keeps a multiplier of 1 and fails
                    // to parse here; no two keys end one another, so the first match is the only
                    // one.
                    foreach (var conversion in UnitToPixelConversions)
                    {
                        if (value.EndsWith(conversion.Key, StringComparison.Ordinal))
                        {
                            multiplier = conversion.Value;
                            // The suffix is cut from the original string, for example "2.54cm"
                            // leaves "2.54", giving 2.54 × 96/2.54 = 96 pixels.
                            value = s.Substring(0, value.Length - conversion.Key.Length);
                            break;
                        }
                    }

                    try
                    {
                        // The number is parsed with the given culture, so the decimal separator
                        // follows that culture.
                        return (multiplier * Convert.ToDouble(value, cultureInfo));
                    }
                    catch (FormatException)
                    {
                        // Fall through
                    }                    
                }
            }

            // After a FormatException the whole original string is parsed again, suffix included,
            // so a bad string such as "abcpx" throws from here.
            return Convert.ToDouble(source, cultureInfo);
        }

        /// <summary>
        /// Determines whether this instance can convert to the specified type.
        /// </summary>
        /// <param name="typeDescriptorContext">
        /// The type descriptor through which additional context information
        /// can be provided.
        /// </param>
        /// <param name="destinationType">
        /// The type of the destination
        /// </param>
        /// <returns>
        /// A value indicating whether this converter can convert to the 
        /// specified type.
        /// </returns>
        public override bool CanConvertTo(
            ITypeDescriptorContext typeDescriptorContext, Type destinationType)
        {
            return TypeConverters.CanConvertTo<double>(destinationType);
        }

        /// <summary>
        /// Attemps to convert the specified value to the specified type.
        /// </summary>
        /// <param name="typeDescriptorContext">
        /// The type descriptor through which additional context information
        /// can be provided.
        /// </param>
        /// <param name="cultureInfo">
        /// Culture into which to convert.
        /// </param>
        /// <param name="value">The value to convert.</param>
        /// <param name="destinationType">
        /// The type of the destination object
        /// </param>
        /// <returns>The converted value, or null.</returns>
        public override object ConvertTo(
            ITypeDescriptorContext typeDescriptorContext,
            System.Globalization.CultureInfo cultureInfo,
            object value, 
            Type destinationType)
        {
            // Only doubles going to string are handled here; all other pairs go to the shared
            // TypeConverters helper.
            if (value is double)
            {
                double doubleValue = (double)value;

                if (destinationType == typeof(string))
                {  
                    // NaN is written as "Auto" so that it reads back as the same value; other
                    // values are written in pixels with no unit.
                    return !double.IsNaN(doubleValue) ? 
                        Convert.ToString(doubleValue, cultureInfo) : "Auto";
                }
            }

            return TypeConverters.ConvertTo(this, value, destinationType);
        }
    }
}
