namespace SpeedTracker.Converters
{
	/// <summary>
	/// The pair of units a converter is asked for.
	/// </summary>
	public class ConversionUnitNames
	{
		public ConversionUnitNames( string fromUnit, string toUnit )
		{
			FromUnit = fromUnit;
			ToUnit = toUnit;
		}

		public string FromUnit { get; private set; }

		public string ToUnit { get; private set; }
	}
}
