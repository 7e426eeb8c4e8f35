using System;
using System.Windows.Forms;
using SpeedTracker.Converters;

namespace SpeedTracker
{
	/// <summary>
	/// A label that shows a distance given in kilometres, converted, with its unit.
	/// </summary>
	public class TextOdometer : Label
	{
		private double _value = 0;

		public string UnitText { get; set; }

		public ConverterBase Converter { get; set; }

		public double Value
		{
			get { return _value; }
			set
			{
				_value = value;
				this.Text = String.Format( "{0:0.0} {1}", Converter.Convert( value, typeof(double), null, null ), UnitText );
			}
		}
	}
}
