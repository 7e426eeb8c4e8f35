/*
 * Declares a meter-to-meter converter that passes a factor of 1 to ConverterBase.
 */
namespace SpeedTracker.Converters
{
    internal class MeterToMeter : ConverterBase
    {
        public MeterToMeter() : base("meter", "meter", 1) { }
    }
}
