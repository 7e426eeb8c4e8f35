/*
 * Holds the user's display preferences and two odometer distances, and loads or saves them as one
 * object with XmlSerializer in a file next to the assembly. GetSettings returns a fresh instance
 * with the field defaults when the file is absent. Otherwise the serializer builds the object
 * through the parameterless constructor and the public setters, so an element missing from the XML
 * keeps its default. Every setter goes through SetValue, which raises PropertyChanged only on a
 * real change. SaveSettings replaces the whole file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace SpeedTracker
{
	/// <summary>
	/// The user's preferences and the odometer distances, kept in an XML file beside the
	/// executable. Distances and speeds are in kilometres.
	/// </summary>
	public class AppSettings : INotifyPropertyChanged
	{
		public enum ColorMode
		{
			Day,
			Night
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private DistanceUnit _preferredDistanceUnit = DistanceUnit.Kilometers;
		private ColorMode _currentColorMode = ColorMode.Day;
		private bool _keepDeviceAwake = false;
		private bool _showCoordinates = false;
		/// <summary>
		/// Speeds are in km/h; the miles test expects the gauge to show 140 and 100 as 86 and 62.
		/// </summary>
		private int _maxSpeed = 140;
		private int _highSpeed = 100;
		private int _majorMarkerInterval = 5;
		/// <summary>
		/// In kilometres, so 0.01 is 10 m.
		/// </summary>
		private double _minOdometerTriggerDistance = 0.01;
		/// <summary>
		/// The reset test expects a reset to zero this value while TotalUsageDistance keeps the
		/// distance already driven.
		/// </summary>
		private double _accumulatedDistance = 0;
		private double _totalUsageDistance = 0;

		private static string SettingsPath
		{
			get
			{
				// The tests build this same path to delete or read the file, so the file name must
				// match theirs.
				return Path.Combine( Path.GetDirectoryName( typeof(AppSettings).Assembly.Location ), "SpeedTracker.settings.xml" );
			}
		}

		public static AppSettings GetSettings()
		{
			// A missing file gives defaults, but a file that exists and is not valid XML for this
			// type makes Deserialize throw.
			if ( !File.Exists( SettingsPath ) )
				return new AppSettings();

			using ( FileStream stream = File.OpenRead( SettingsPath ) )
			{
				return (AppSettings)new XmlSerializer( typeof(AppSettings) ).Deserialize( stream );
			}
		}

		public static void SaveSettings( AppSettings settings )
		{
			// File.Create truncates an existing file, so the old contents are gone even if
			// serialization then fails.
			using ( FileStream stream = File.Create( SettingsPath ) )
			{
				new XmlSerializer( typeof(AppSettings) ).Serialize( stream, settings );
			}
		}

		/// <summary>
		/// Example: setting MaxSpeed to 140 while it is 140 returns early and raises nothing.
		/// </summary>
		private void SetValue<T>( ref T field, T value, string propertyName )
		{
			if ( EqualityComparer<T>.Default.Equals( field, value ) )
				return;

			field = value;
			if ( PropertyChanged != null )
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
		}

		public DistanceUnit PreferredDistanceUnit
		{
			get { return _preferredDistanceUnit; }
			set { SetValue( ref _preferredDistanceUnit, value, "PreferredDistanceUnit" ); }
		}

		public ColorMode CurrentColorMode
		{
			get { return _currentColorMode; }
			set { SetValue( ref _currentColorMode, value, "CurrentColorMode" ); }
		}

		public bool KeepDeviceAwake
		{
			get { return _keepDeviceAwake; }
			set { SetValue( ref _keepDeviceAwake, value, "KeepDeviceAwake" ); }
		}

		public bool ShowCoordinates
		{
			get { return _showCoordinates; }
			set { SetValue( ref _showCoordinates, value, "ShowCoordinates" ); }
		}

		public int MaxSpeed
		{
			get { return _maxSpeed; }
			set { SetValue( ref _maxSpeed, value, "MaxSpeed" ); }
		}

		public int HighSpeed
		{
			get { return _highSpeed; }
			set { SetValue( ref _highSpeed, value, "HighSpeed" ); }
		}

		public int MajorMarkerInterval
		{
			get { return _majorMarkerInterval; }
			set { SetValue( ref _majorMarkerInterval, value, "MajorMarkerInterval" ); }
		}

		public double MinOdometerTriggerDistance
		{
			get { return _minOdometerTriggerDistance; }
			set { SetValue( ref _minOdometerTriggerDistance, value, "MinOdometerTriggerDistance" ); }
		}

		public double AccumulatedDistance
		{
			get { return _accumulatedDistance; }
			set { SetValue( ref _accumulatedDistance, value, "AccumulatedDistance" ); }
		}

		public double TotalUsageDistance
		{
			get { return _totalUsageDistance; }
			set { SetValue( ref _totalUsageDistance, value, "TotalUsageDistance" ); }
		}
	}
}
