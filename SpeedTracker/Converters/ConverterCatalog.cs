using System.Collections.Generic;

namespace SpeedTracker.Converters
{
	/// <summary>
	/// Finds a converter for a pair of units: one of the known converters, one used backwards, or
	/// two chained through a unit they share. A pair that cannot be reached gives null.
	/// </summary>
	public class ConverterCatalog
	{
		private static readonly ConverterBase[] _converters = new ConverterBase[] {
			new IdentityConverter(),
			new MeterToMeter(),
			new MeterToKilometer(),
			new MeterToMile(),
			new MeterToNauticalMile(),
			new NauticalMileToKilometer(),
			new NauticalMileToMile() };

		public static ConverterBase GetConverter( ConversionUnitNames unitNames )
		{
			return GetConverter( unitNames.FromUnit, unitNames.ToUnit );
		}

		public static ConverterBase GetConverter( string fromUnit, string toUnit )
		{
			foreach ( ConverterBase first in StepsFrom( fromUnit ) )
			{
				if ( first.ToUnit == toUnit )
					return first;
			}

			foreach ( ConverterBase first in StepsFrom( fromUnit ) )
			{
				foreach ( ConverterBase second in StepsFrom( first.ToUnit ) )
				{
					if ( second.ToUnit == toUnit )
						return new ConverterBase( fromUnit, toUnit, first.Factor * second.Factor );
				}
			}
			return null;
		}

		/// <summary>
		/// The known converters that start at the unit, each used forwards or backwards.
		/// </summary>
		private static IEnumerable<ConverterBase> StepsFrom( string unit )
		{
			foreach ( ConverterBase converter in _converters )
			{
				if ( converter.FromUnit == unit )
					yield return converter;
				else if ( converter.ToUnit == unit )
					yield return new ConverterBase( converter.ToUnit, converter.FromUnit, 1 / converter.Factor );
			}
		}
	}
}
