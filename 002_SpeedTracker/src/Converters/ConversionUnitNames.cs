namespace SpeedTracker.Converters
{
	/// <summary>
	/// The pair of units a converter is asked for.
	/// </summary>
	public class ConversionUnitNames
	{
		private string _fromUnit;
		private string _toUnit;

		public ConversionUnitNames( string fromUnit, string toUnit )
		{
			_fromUnit = fromUnit;
			_toUnit = toUnit;
		}

		public string FromUnit
		{
			get { return _fromUnit; }
		}

		public string ToUnit
		{
			get { return _toUnit; }
		}
	}
}
