/*
 * A parameterless delegate with no return value.
 */
namespace SpeedTracker
{
	public delegate void VoidDelegate();
}
