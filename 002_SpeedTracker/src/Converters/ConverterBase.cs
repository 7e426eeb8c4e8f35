using System;
using System.Globalization;

namespace SpeedTracker.Converters
{
	/// <summary>
	/// Converts a value from one unit to another by multiplying it with a fixed factor.
	/// </summary>
	public class ConverterBase
	{
		private string _fromUnit;
		private string _toUnit;
		private double _factor;

		public ConverterBase( string fromUnit, string toUnit, double factor )
		{
			_fromUnit = fromUnit;
			_toUnit = toUnit;
			_factor = factor;
		}

		public string FromUnit
		{
			get { return _fromUnit; }
		}

		public string ToUnit
		{
			get { return _toUnit; }
		}

		public double Factor
		{
			get { return _factor; }
		}

		public virtual object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return System.Convert.ToDouble( value ) * _factor;
		}

		public virtual object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return System.Convert.ToDouble( value ) / _factor;
		}
	}
}
