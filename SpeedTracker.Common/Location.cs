/*
 * Serializable location struct, copied by value on assignment; two flags tell whether position and
 * elevation hold usable values.
 */
using System;

namespace SpeedTracker.Common
{
	[Serializable]
	public struct Location
	{
		public bool IsLocationValid;
		public bool IsElevationValid;
		public double Latitude;
		public double Longitude;
		public float Speed;
		public float Heading;
		public float Elevation;
		public DateTime TimeStamp;
	}
}
