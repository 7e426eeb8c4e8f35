/*
 * Supplies ConverterBase with the nautical mile and mile unit names and a fixed factor.
 */
namespace SpeedTracker.Converters
{
	class NauticalMileToMile : ConverterBase
	{
		public NauticalMileToMile() : base( "nautical mile", "mile", 1.15077945	)
		{
		}
	}
}
