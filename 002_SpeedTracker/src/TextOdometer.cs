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
		private string _unitText;
		private ConverterBase _converter;

		public string UnitText
		{
			get { return _unitText; }
			set { _unitText = value; }
		}

		public ConverterBase Converter
		{
			get { return _converter; }
			set { _converter = value; }
		}

		public double Value
		{
			get { return _value; }
			set
			{
				_value = value;
				this.Text = String.Format( "{0:0.0} {1}", _converter.Convert( value, typeof(double), null, null ), _unitText );
			}
		}
	}
}
