/*
 * The unit the user prefers for distances and speeds.
 */
namespace SpeedTracker
{
	public enum DistanceUnit
	{
		Kilometers,
		Miles
	}
}
