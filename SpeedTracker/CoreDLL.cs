using System;
using System.Runtime.InteropServices;

namespace SpeedTracker
{
	/// <summary>
	/// Contains coredll.dll APIs of the device that aren't in the framework.
	/// </summary>
	public class CoreDLL
	{
		/// <summary>
		/// Resets the system idle timer, so the device doesn't suspend or turn off its screen.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		public static extern void SystemIdleTimerReset();
	}
}
