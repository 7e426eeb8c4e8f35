/*
 * Supplies ConverterBase with the meter and mile unit names and a fixed factor.
 */
namespace SpeedTracker.Converters
{
	class MeterToMile : ConverterBase
	{
		public MeterToMile() : base( "meter", "mile", 0.000621371192234848 )
		{
		}
	}
}
