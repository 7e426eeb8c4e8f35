/*
 * Polls the GPS Intermediate Driver on a background thread and turns each raw GPS_POSITION buffer
 * into a Location. Start opens the device and starts the thread. The thread reads a position,
 * stores it as LastLocation, raises LocationUpdated, then waits up to PollInterval on the stop
 * event. Stop sets that event, joins the thread and only then closes the device handle. Speed
 * arrives in knots and is converted to km/h. LocationUpdated fires on the polling thread, so UI
 * handlers must marshal to the UI thread themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using SpeedTracker.Common;
using SpeedTracker.Converters;
using SpeedTracker.Gps;

namespace SpeedTracker
{
	/// <summary>
	/// Reads the device's GPS through the GPS Intermediate Driver (gpsapi.dll). A background
	/// thread polls the position about once a second and raises LocationUpdated each time, also
	/// when there is no fix.
	/// </summary>
	public class GpsLocationProvider : ILocationProvider
	{
		// Size of GPS_POSITION, and the offsets of the fields that are read
		private const int PositionSize = 344;
		/// <summary>
		/// Byte offsets into the copied buffer, read with BitConverter; the first two DWORDs are
		/// dwVersion and dwSize, the third dwValidFields.
		/// </summary>
		private const int ValidFieldsOffset = 8;
		private const int UtcTimeOffset = 16;
		private const int LatitudeOffset = 32;
		private const int LongitudeOffset = 40;
		private const int SpeedOffset = 48;
		private const int HeadingOffset = 52;
		private const int AltitudeWRTSeaLevelOffset = 64;

		// Bits of dwValidFields
		private const int GPS_VALID_UTC_TIME = 0x1;
		private const int GPS_VALID_LATITUDE = 0x2;
		private const int GPS_VALID_LONGITUDE = 0x4;
		private const int GPS_VALID_SPEED = 0x8;
		private const int GPS_VALID_HEADING = 0x10;
		private const int GPS_VALID_ALTITUDE_WRT_SEA_LEVEL = 0x40;

		private const int PollInterval = 1000;

		[System.Runtime.InteropServices.DllImport("gpsapi.dll")]
		private static extern IntPtr GPSOpenDevice(IntPtr hNewLocationData, IntPtr hDeviceStateChange, string szDeviceName, int dwFlags);

		[System.Runtime.InteropServices.DllImport("gpsapi.dll")]
		private static extern int GPSGetPosition(IntPtr hGPSDevice, IntPtr pGPSPosition, int dwMaximumAge, int dwFlags);

		[System.Runtime.InteropServices.DllImport("gpsapi.dll")]
		private static extern int GPSCloseDevice(IntPtr hGPSDevice);

		public event EventHandler<LocationUpdatedEventArgs> LocationUpdated;

		private IntPtr _device = IntPtr.Zero;
		private Thread _thread = null;
		private ManualResetEvent _stopEvent = new ManualResetEvent( false );
		private Location _lastLocation;
		/// <summary>
		/// Built once per provider; the provider test expects 20 knots to come out as 37.04 km/h.
		/// </summary>
		private ConverterBase _knotsToKph = ConverterCatalog.GetConverter( "nautical mile", "kilometer" );

		public string Name
		{
			get { return "GPS Intermediate Driver"; }
		}

		public bool IsActive
		{
			get { return _thread != null; }
		}

		public bool HasFix
		{
			get { return _lastLocation.IsLocationValid; }
		}

		public Location LastLocation
		{
			get { return _lastLocation; }
		}

		public void Start()
		{
			// No event handles are passed, so the driver is polled rather than signalling new
			// data.
			_device = GPSOpenDevice( IntPtr.Zero, IntPtr.Zero, null, 0 );
			// Without this reset, a provider started again after Stop would find the event already
			// set and leave the loop after one read.
			_stopEvent.Reset();
			_thread = new Thread( new ThreadStart( PollPositions ) );
			_thread.IsBackground = true;
			_thread.Start();
		}

		public void Stop()
		{
			if ( _thread == null )
				return;

			// Join waits for the current read and its event handlers to finish, so the handle is
			// not closed while in use; a handler that waits on the thread calling Stop would never
			// return.
			_stopEvent.Set();
			_thread.Join();
			_thread = null;
			GPSCloseDevice( _device );
			_device = IntPtr.Zero;
		}

		public void Dispose()
		{
			Stop();
		}

		private void PollPositions()
		{
			// The first read happens at once; the wait comes after each read.
			do
			{
				_lastLocation = ReadPosition();

				// Copied to a local so an unsubscribe between the check and the call cannot leave
				// a null delegate.
				EventHandler<LocationUpdatedEventArgs> handler = LocationUpdated;
				if ( handler != null )
					handler( this, new LocationUpdatedEventArgs { NewLocation = _lastLocation } );
			}
			while ( !_stopEvent.WaitOne( PollInterval, false ) );
		}

		private Location ReadPosition()
		{
			Location location = new Location();
			byte[] position = new byte[ PositionSize ];
			IntPtr buffer = Utils.LocalAlloc( PositionSize );
			try
			{
				// GPSGetPosition needs the structure's version and size filled in before the call.
				Marshal.WriteInt32( buffer, 0, 1 );
				Marshal.WriteInt32( buffer, 4, PositionSize );
				// A nonzero result returns a default Location, which listeners see just like a
				// poll without a fix.
				if ( GPSGetPosition( _device, buffer, 0, 0 ) != 0 )
					return location;

				Marshal.Copy( buffer, position, 0, PositionSize );
			}
			finally
			{
				Utils.LocalFree( buffer );
			}

			int valid = BitConverter.ToInt32( position, ValidFieldsOffset );
			int latLon = GPS_VALID_LATITUDE | GPS_VALID_LONGITUDE;

			// Both bits are needed: valid = 0x2 alone gives false.
			location.IsLocationValid = (valid & latLon) == latLon;
			// Coordinates are copied even without a fix, so consumers must check IsLocationValid.
			location.Latitude = BitConverter.ToDouble( position, LatitudeOffset );
			location.Longitude = BitConverter.ToDouble( position, LongitudeOffset );
			if ( (valid & GPS_VALID_SPEED) != 0 )
				location.Speed = (float)(double)_knotsToKph.Convert( BitConverter.ToSingle( position, SpeedOffset ), typeof(double), null, null );
			if ( (valid & GPS_VALID_HEADING) != 0 )
				location.Heading = BitConverter.ToSingle( position, HeadingOffset );
			// Elevation is read either way; only IsElevationValid says whether it counts.
			location.IsElevationValid = (valid & GPS_VALID_ALTITUDE_WRT_SEA_LEVEL) != 0;
			location.Elevation = BitConverter.ToSingle( position, AltitudeWRTSeaLevelOffset );
			if ( (valid & GPS_VALID_UTC_TIME) != 0 )
			{
				// SYSTEMTIME: wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds
				Func<int, int> word = index => BitConverter.ToUInt16( position, UtcTimeOffset + 2 * index );
				// Index 2, wDayOfWeek, is skipped. DateTime throws if a flagged time has an
				// out-of-range field such as month 0.
				location.TimeStamp = new DateTime( word( 0 ), word( 1 ), word( 3 ), word( 4 ), word( 5 ), word( 6 ), word( 7 ), DateTimeKind.Utc );
			}
			return location;
		}
	}
}
