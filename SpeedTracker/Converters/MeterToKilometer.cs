/*
 * Supplies ConverterBase with the meter and kilometer unit names and a fixed factor.
 */
namespace SpeedTracker.Converters
{
	class MeterToKilometer : ConverterBase
	{
		public MeterToKilometer() : base( "meter", "kilometer", 0.001 )
		{
		}
	}
}
