/*
 * Event payload that carries a Location to LocationUpdated subscribers.
 */
using System;

namespace SpeedTracker.Common
{
	public class LocationUpdatedEventArgs : EventArgs
	{
		public Location NewLocation
		{
			get;
			set;
		}
	}
}
