/*
 * Two fixed-factor converters: nautical mile to kilometer at 1.852, and meter to nautical mile at
 * 0.000539957, which is about 1/1852.
 */
namespace SpeedTracker.Converters
{
    internal class NauticalMileToKilometer : ConverterBase
    {
        public NauticalMileToKilometer() : base("nautical mile", "kilometer", 1.852) { } //conversion factor found on wikipedia
    }

    internal class MeterToNauticalMile : ConverterBase
    {
        public MeterToNauticalMile() : base("meter", "nautical mile", 0.000539957) { }
    }
}
