using System;
using System.Globalization;

namespace SpeedTracker.Converters
{
	/// <summary>
	/// Converts a value from one unit to another by multiplying it with a fixed factor.
	/// </summary>
	public class ConverterBase
	{
		public ConverterBase( string fromUnit, string toUnit, double factor )
		{
			FromUnit = fromUnit;
			ToUnit = toUnit;
			Factor = factor;
		}

		public string FromUnit { get; private set; }

		public string ToUnit { get; private set; }

		public double Factor { get; private set; }

		public virtual object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return System.Convert.ToDouble( value ) * Factor;
		}

		public virtual object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return System.Convert.ToDouble( value ) / Factor;
		}
	}
}
