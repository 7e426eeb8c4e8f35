using System;
using System.ComponentModel;
using SpeedTracker.Common;

namespace SpeedTracker
{
	/// <summary>
	/// Adds up the distance between the locations it is given, in kilometres. A move shorter than
	/// MinOdometerTriggerDistance (GPS jitter) adds nothing until the threshold is reached.
	/// </summary>
	public class Odometer : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private double _totalDistance = 0;
		private Location _lastLocation;

		public double TotalDistance
		{
			get { return _totalDistance; }
			set
			{
				_totalDistance = value;
				if ( PropertyChanged != null )
					PropertyChanged( this, new PropertyChangedEventArgs( "TotalDistance" ) );
			}
		}

		public double MinOdometerTriggerDistance { get; set; }

		public void RegisterNewLocation( Location location )
		{
			if ( !_lastLocation.IsLocationValid )
			{
				_lastLocation = location;
				return;
			}

			double distance = Utility.CalcDistance( _lastLocation, location, DistanceUnit.Kilometers );
			if ( distance >= MinOdometerTriggerDistance )
			{
				TotalDistance += distance;
				_lastLocation = location;
			}
		}
	}
}
