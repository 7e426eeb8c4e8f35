/*
 * A pass-through converter registered under the unit names identity/identity: Convert and
 * ConvertBack both return the input object unchanged, with no type coercion.
 */
using System;
using System.Globalization;

namespace SpeedTracker.Converters
{
    internal class IdentityConverter : ConverterBase
    {
        public IdentityConverter() : base("identity", "identity", 1) { }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
