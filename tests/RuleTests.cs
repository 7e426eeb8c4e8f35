/*
 * Checks, without the form, the converter lookup, haversine distance and speed, the odometer
 * threshold, the settings round trip, the seven-segment drawing and the GPS provider. Each test
 * builds its inputs directly. The settings test writes and deletes the same file as the form
 * tests. The disabled test parallelism keeps them from overlapping.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using SpeedTracker.Common;
using SpeedTracker.Converters;
using Xunit;

namespace SpeedTracker.Tests
{
	/// <summary>
	/// The rules the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// IsLocationValid must be set, since Odometer only starts measuring from a valid location.
		/// </summary>
		private static Location At( double latitude, double longitude )
		{
			return new Location { IsLocationValid = true, Latitude = latitude, Longitude = longitude };
		}

		[Fact]
		public void CatalogUsesConvertersBackwardsAndChainedAndGivesNullOtherwise()
		{
			// No converter goes from kilometer to meter, so one is used backwards: 1 km gives 1000
			// m.
			Assert.Equal( 1000.0, (double)ConverterCatalog.GetConverter( "kilometer", "meter" ).Convert( 1, typeof(double), null, null ), 9 );
			// Chained through meter: the reversed kilometer step times the meter-to-mile factor
			// gives 0.621371.
			Assert.Equal( 0.621371, (double)ConverterCatalog.GetConverter( new ConversionUnitNames( "kilometer", "mile" ) ).Convert( 1.0, typeof(double), null, null ), 6 );
			Assert.Equal( 2.5, (double)ConverterCatalog.GetConverter( "kilometer", "kilometer" ).Convert( 2.5, typeof(double), null, null ), 9 );
			// No chain of one or two steps links these names, so the catalog gives null.
			Assert.Null( ConverterCatalog.GetConverter( "identity", "mile" ) );
		}

		[Fact]
		public void DistanceOfOneDegreeOfLatitude()
		{
			// 6371 km × π/180 = 111.195 km for one degree, × 0.621371 = 69.093 miles.
			Assert.Equal( 111.195, Utility.CalcDistance( At( 47, 8 ), At( 48, 8 ), DistanceUnit.Kilometers ), 3 );
			Assert.Equal( 69.093, Utility.CalcDistance( At( 47, 8 ), At( 48, 8 ), DistanceUnit.Miles ), 3 );

			// The same degree covered in two hours
			Location from = At( 47, 8 ), to = At( 48, 8 );
			from.TimeStamp = new DateTime( 2000, 1, 1, 10, 0, 0 );
			to.TimeStamp = from.TimeStamp.AddHours( 2 );
			// 111.195 km over 2 hours = 55.597 km/h.
			Assert.Equal( 55.597, Utility.CalcSpeed( from, to, DistanceUnit.Kilometers ), 3 );
		}

		[Fact]
		public void OdometerIgnoresMovesBelowTheThresholdUntilTheyAddUp()
		{
			Odometer odometer = new Odometer { MinOdometerTriggerDistance = 0.01 };
			// One degree of latitude is 111.195 km, so this many degrees is 6 m.
			double sixMeters = 0.006 / 111.195;

			odometer.RegisterNewLocation( At( 47, 8 ) );
			odometer.RegisterNewLocation( At( 47 + sixMeters, 8 ) );
			// 6 m is below the 10 m threshold, so nothing is added and the first point stays the
			// start.
			Assert.Equal( 0, odometer.TotalDistance );

			odometer.RegisterNewLocation( At( 47 + 2 * sixMeters, 8 ) );
			// 12 m from the start passes the threshold, is added, and becomes the new start.
			Assert.Equal( 0.012, odometer.TotalDistance, 6 );

			odometer.RegisterNewLocation( At( 47 + 3 * sixMeters, 8 ) );
			// Only 6 m from the new start, so the total stays 0.012.
			Assert.Equal( 0.012, odometer.TotalDistance, 6 );
		}

		[Fact]
		public void SettingsRoundTripThroughTheFile()
		{
			AppSettings.SaveSettings( new AppSettings { CurrentColorMode = AppSettings.ColorMode.Night, MaxSpeed = 200, AccumulatedDistance = 12.5 } );
			AppSettings loaded = AppSettings.GetSettings();
			Assert.Equal( AppSettings.ColorMode.Night, loaded.CurrentColorMode );
			Assert.Equal( 200, loaded.MaxSpeed );
			Assert.Equal( 12.5, loaded.AccumulatedDistance );

			// With the file deleted GetSettings returns the field defaults.
			File.Delete( Path.Combine( Path.GetDirectoryName( typeof(AppSettings).Assembly.Location ), "SpeedTracker.settings.xml" ) );
			AppSettings defaults = AppSettings.GetSettings();
			Assert.Equal( DistanceUnit.Kilometers, defaults.PreferredDistanceUnit );
			Assert.Equal( 140, defaults.MaxSpeed );
			Assert.Equal( 0, defaults.AccumulatedDistance );
		}

		[Fact]
		public void LedReadoutLightsTheSegmentsOfEachDigitRightAligned()
		{
			LedReadout readout = new LedReadout { DigitCount = 3, Width = 150, Height = 100, Value = 7 };
			readout.SetColor( LedDigit.PaletteIndex.Foreground, Color.Blue );
			readout.SetColor( LedDigit.PaletteIndex.Background, Color.White );
			Bitmap bitmap = new Bitmap( 150, 100 );
			// Cells are 150 / 3 = 50 wide with a gap of 10. The right cell starts at x 105, is 40
			// × 80 and starts at y 10, so segments are t = 8 thick and half = 40.
			readout.DrawToBitmap( bitmap, new Rectangle( 0, 0, 150, 100 ) );

			// The right cell spans x 105 to 145: 7 lights the top and both right segments only
			Assert.Equal( Color.Blue.ToArgb(), bitmap.GetPixel( 125, 12 ).ToArgb() );
			// Segment b spans x 137–144 and y 18–45, c the same columns and y 54–81. The white
			// points fall in g (y 46–53), d (y 82–89) and f (x 105–112).
			Assert.Equal( Color.Blue.ToArgb(), bitmap.GetPixel( 141, 35 ).ToArgb() );
			Assert.Equal( Color.Blue.ToArgb(), bitmap.GetPixel( 141, 65 ).ToArgb() );
			Assert.Equal( Color.White.ToArgb(), bitmap.GetPixel( 125, 50 ).ToArgb() );
			Assert.Equal( Color.White.ToArgb(), bitmap.GetPixel( 125, 87 ).ToArgb() );
			Assert.Equal( Color.White.ToArgb(), bitmap.GetPixel( 109, 35 ).ToArgb() );
			// Leading zeros stay dark
			Assert.Equal( Color.White.ToArgb(), bitmap.GetPixel( 75, 12 ).ToArgb() );
		}

		[Fact]
		public void GpsProviderReadsEachFixOfTheDriver()
		{
			string path = Path.GetTempFileName();
			// 20 knots should arrive as 37.04 km/h; the second line gives a poll without a fix.
			File.WriteAllLines( path, new[] { "47.5 -122.25 20 270 55.5", "nofix" } );
			Environment.SetEnvironmentVariable( "GPS_FIXES", path );

			Location[] received = new Location[ 2 ];
			int count = 0;
			using ( GpsLocationProvider provider = new GpsLocationProvider() )
			{
				// The handler runs on the polling thread; the count check stops later polls from
				// writing past the array.
				provider.LocationUpdated += ( sender, e ) => { if ( count < 2 ) received[ count++ ] = e.NewLocation; };
				provider.Start();
				// SpinUntil returns after 5 s even if fewer updates came, and the assertions then
				// fail.
				SpinWait.SpinUntil( () => count == 2, 5000 );
			}

			Assert.True( received[ 0 ].IsLocationValid );
			Assert.Equal( 47.5, received[ 0 ].Latitude );
			Assert.Equal( -122.25, received[ 0 ].Longitude );
			Assert.Equal( 37.04, received[ 0 ].Speed, 2 );
			Assert.Equal( 270, received[ 0 ].Heading );
			Assert.True( received[ 0 ].IsElevationValid );
			Assert.Equal( 55.5, received[ 0 ].Elevation );
			// The time stamp must lie within 5 s before now, in UTC.
			Assert.InRange( DateTime.UtcNow - received[ 0 ].TimeStamp, TimeSpan.Zero, TimeSpan.FromSeconds( 5 ) );
			Assert.False( received[ 1 ].IsLocationValid );
		}
	}
}
