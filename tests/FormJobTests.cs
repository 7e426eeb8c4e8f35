/*
 * Runs Form1 end to end against scripted drives. Each test writes a file of fixes, names it in
 * GPS_FIXES, then creates and shows the form and pumps the message loop until a control shows the
 * expected text or value. The tests share the settings file beside the assembly and a process-wide
 * environment variable. That is why the assembly attribute turns off parallel runs and the
 * constructor deletes the file. Menu items are matched by exact text, including the ampersand
 * mnemonics.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace SpeedTracker.Tests
{
	/// <summary>
	/// Each job through Form1 as Program starts it, with the GPS stand-in playing a drive.
	/// </summary>
	public class FormJobTests : IDisposable
	{
		/// <summary>
		/// Same path AppSettings computes, so deleting it makes the form load defaults.
		/// </summary>
		private static readonly string SettingsFile = Path.Combine(
			Path.GetDirectoryName( typeof(Form1).Assembly.Location ), "SpeedTracker.settings.xml" );

		private Form1 _form;

		public FormJobTests()
		{
			// xUnit builds a new instance per test, so each test starts without saved settings;
			// File.Delete ignores a missing file.
			File.Delete( SettingsFile );
		}

		public void Dispose()
		{
			// Exit has already disposed the form in some tests, hence the IsDisposed check.
			if ( _form != null && !_form.IsDisposed )
				_form.Close();
		}

		/// <summary>
		/// Writes a drive heading north, 0.001 degree (111 m) a fix, between lines without a fix.
		/// </summary>
		private static void SetDrive( double knots, int fixes )
		{
			string path = Path.GetTempFileName();
			// Example for fixes = 3: "nofix", then latitudes 47.600, 47.601 and 47.602 at
			// longitude -122.33, then "nofix". Each line is latitude, longitude, knots, heading
			// and elevation, as the provider test's assertions show. InvariantCulture keeps '.' as
			// the decimal separator.
			File.WriteAllLines( path, new[] { "nofix" }.Concat( Enumerable.Range( 0, fixes )
				.Select( i => string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0} -122.33 {1} 90 50", 47.6 + i * 0.001, knots ) ) )
				.Concat( new[] { "nofix" } ) );
			// Set before the form is created, as every test here does.
			Environment.SetEnvironmentVariable( "GPS_FIXES", path );
		}

		private Form1 Start()
		{
			_form = new Form1();
			_form.Show();
			return _form;
		}

		private static void PumpUntil( Func<bool> done, int milliseconds = 8000 )
		{
			Stopwatch watch = Stopwatch.StartNew();
			// DoEvents lets the form handle updates posted from the GPS thread; the final Assert
			// turns a timeout into a failure, and re-evaluating done lets a condition met right at
			// the deadline pass.
			while ( !done() && watch.ElapsedMilliseconds < milliseconds )
			{
				Application.DoEvents();
				Thread.Sleep( 20 );
			}
			Assert.True( done() );
		}

		private void Click( string menu, string item )
		{
			// Single throws when a menu or item text matches none or more than one.
			_form.Menu.MenuItems.Cast<MenuItem>().Single( m => m.Text == menu )
				.MenuItems.Cast<MenuItem>().Single( m => m.Text == item ).PerformClick();
			Application.DoEvents();
		}

		private T Find<T>( string name ) where T : Control
		{
			// Searches nested controls by Name, not by variable.
			return (T)_form.Controls.Find( name, true ).Single();
		}

		[Fact]
		public void DriveReachesGaugeOdometerAndStatusLine()
		{
			SetDrive( 20, 3 );
			Start();
			Assert.Equal( "Waiting on GPS Fix...", Find<Label>( "txtNoFix" ).Text );

			// 20 knots are 37 km/h; the odometer counts the 222 m between the three fixes
			PumpUntil( () => Find<TextOdometer>( "OdometerReadout" ).Text == "0.2 kilometers" );
			// 37.04 km/h shows as 37; two gaps of about 111 m give 0.222 km, shown as 0.2.
			Assert.Equal( 37, Find<SpeedGauge>( "speedGauge" ).Value );
			Assert.Equal( 37, Find<LedReadout>( "_ledReadout" ).Value );
			// The needle shows both its parts, the light one over the dark one
			SpeedGauge gauge = Find<SpeedGauge>( "speedGauge" );
			// Scans every pixel for the two needle colours.
			using ( System.Drawing.Bitmap shot = new System.Drawing.Bitmap( gauge.Width, gauge.Height ) )
			{
				gauge.DrawToBitmap( shot, new System.Drawing.Rectangle( 0, 0, gauge.Width, gauge.Height ) );
				foreach ( int needle in new[] { System.Drawing.Color.FromArgb( 128, 128, 255 ).ToArgb(), System.Drawing.Color.FromArgb( 224, 224, 255 ).ToArgb() } )
					Assert.Contains( needle, Enumerable.Range( 0, gauge.Width * gauge.Height ).Select( p => shot.GetPixel( p % gauge.Width, p / gauge.Width ).ToArgb() ) );
			}
			// The status line is empty while there is a fix.
			Assert.Equal( "", Find<Label>( "txtNoFix" ).Text );

			// About ten seconds after the fixes stop, the gauge falls back to waiting
			PumpUntil( () => Find<Label>( "txtNoFix" ).Text == "Waiting on GPS Fix...", 16000 );
			// With no fix the speed falls back to 0.
			Assert.Equal( 0, Find<SpeedGauge>( "speedGauge" ).Value );
		}

		[Fact]
		public void MilesAndKilometersConvertSpeedScaleAndOdometer()
		{
			// 54 knots × 1.852 = 100.008 km/h, shown as 100; eight fixes keep the drive going
			// through both unit switches.
			SetDrive( 54, 8 );
			Start();
			SpeedGauge gauge = Find<SpeedGauge>( "speedGauge" );
			PumpUntil( () => gauge.Value == 100 );

			Click( "&Options", "&Miles" );
			// 140 × 0.621371 = 86.99 gives 86 and 100 gives 62.14 → 62, so the scale is truncated,
			// not rounded.
			Assert.Equal( 86, gauge.MaximumReading );
			Assert.Equal( 62, gauge.HighSpeed );
			Assert.EndsWith( " miles", Find<TextOdometer>( "OdometerReadout" ).Text );
			PumpUntil( () => gauge.Value == 62 );

			Click( "&Options", "&Kilometers" );
			Assert.Equal( 140, gauge.MaximumReading );
			Assert.Equal( 100, gauge.HighSpeed );
			Assert.EndsWith( " kilometers", Find<TextOdometer>( "OdometerReadout" ).Text );
			PumpUntil( () => gauge.Value == 100 );
		}

		[Fact]
		public void NightAndDayColoursRecolourTheScreen()
		{
			// Clearing the variable leaves no drive, so the form only waits for a fix.
			Environment.SetEnvironmentVariable( "GPS_FIXES", null );
			Start();

			Click( "&Options", "Night Colours" );
			Assert.Equal( System.Drawing.Color.Black, Find<SpeedGauge>( "speedGauge" ).BackColor );
			Assert.Equal( System.Drawing.Color.Gray, Find<TextOdometer>( "OdometerReadout" ).ForeColor );
			Assert.Equal( System.Drawing.Color.Red, Find<Label>( "txtNoFix" ).ForeColor );

			Click( "&Options", "Day Colours" );
			Assert.Equal( System.Drawing.Color.White, Find<SpeedGauge>( "speedGauge" ).BackColor );
			Assert.Equal( System.Drawing.Color.Black, Find<TextOdometer>( "OdometerReadout" ).ForeColor );
			Assert.Equal( System.Drawing.Color.Black, Find<Label>( "txtNoFix" ).ForeColor );
		}

		[Fact]
		public void ShowLocationShowsAndHidesTheCoordinates()
		{
			SetDrive( 20, 6 );
			Start();
			Label status = Find<Label>( "txtNoFix" );
			PumpUntil( () => status.Text == "" );

			Click( "&Options", "Show Location" );
			// The longitude is shown with seven decimals, hence -122.3300000.
			PumpUntil( () => status.Text.StartsWith( "Location:(47.60" ) && status.Text.EndsWith( ",-122.3300000)" ) );

			Click( "&Options", "Show Location" );
			// A second click clears the status line at once.
			Assert.Equal( "", status.Text );
		}

		[Fact]
		public void ResetOdometerClearsTheTripButNotTheTotalUsage()
		{
			SetDrive( 20, 3 );
			Start();
			PumpUntil( () => Find<TextOdometer>( "OdometerReadout" ).Text == "0.2 kilometers" );

			Click( "&Options", "&Reset Odometer" );
			Assert.Equal( "0.0 kilometers", Find<TextOdometer>( "OdometerReadout" ).Text );

			Click( "&File", "E&xit" );
			AppSettings saved = AppSettings.GetSettings();
			Assert.Equal( 0, saved.AccumulatedDistance );
			// Two gaps of 111.195 m are 0.2224 km, compared to three decimals.
			Assert.Equal( 0.222, saved.TotalUsageDistance, 3 );
		}

		[Fact]
		public void AboutShowsTextVersionAndTotalUsage()
		{
			// Saved before Start so the form loads miles and 1.5 km, which is 0.93 miles, shown as
			// "0.9 miles".
			AppSettings settings = new AppSettings { PreferredDistanceUnit = DistanceUnit.Miles, TotalUsageDistance = 1.5 };
			AppSettings.SaveSettings( settings );
			Environment.SetEnvironmentVariable( "GPS_FIXES", null );
			Start();

			string about = null, version = null, usage = null;
			EventHandler readAbout = null;
			// The dialog blocks PerformClick in its own message loop; this Idle handler runs
			// there, unsubscribes itself, reads the texts and closes the dialog so Click can
			// return. readAbout is declared first so the lambda can refer to itself.
			readAbout = ( sender, e ) =>
			{
				Form dialog = Application.OpenForms.OfType<AboutForm>().FirstOrDefault();
				if ( dialog == null )
					return;
				Application.Idle -= readAbout;
				about = dialog.Controls[ "txtAbout" ].Text;
				version = dialog.Controls[ "txtVersion" ].Text;
				usage = dialog.Controls[ "txtUsage" ].Text;
				dialog.Close();
			};
			Application.Idle += readAbout;
			Click( "&File", "&About" );

			Assert.Contains( "Reset Odometer", about );
			Assert.Equal( "Ver:1.0.0.0", version );
			Assert.Equal( "0.9 miles", usage );
		}

		[Fact]
		public void ExitSavesEveryPreferenceAndDistanceForTheNextStart()
		{
			SetDrive( 20, 3 );
			Start();
			PumpUntil( () => Find<TextOdometer>( "OdometerReadout" ).Text == "0.2 kilometers" );
			Click( "&Options", "&Miles" );
			Click( "&Options", "Night Colours" );
			Click( "&Options", "Keep Awake" );
			Click( "&Options", "Show Location" );
			// Keep Awake ticks the system idle timer once a second
			Stopwatch awake = Stopwatch.StartNew();
			// Pumps for 1.5 s so the once-a-second Keep Awake timer ticks at least once.
			PumpUntil( () => awake.ElapsedMilliseconds > 1500 );
			Click( "&File", "E&xit" );

			Environment.SetEnvironmentVariable( "GPS_FIXES", null );
			Start();
			// Index 1 is the Options menu; the assertion also checks the order of the checked
			// items.
			Menu.MenuItemCollection options = _form.Menu.MenuItems[ 1 ].MenuItems;
			Assert.Equal( new[] { "&Miles", "Night Colours", "Keep Awake", "Show Location" },
				options.Cast<MenuItem>().Where( m => m.Checked ).Select( m => m.Text ) );
			// 0.222 km × 0.621371 = 0.138, shown as "0.1 miles".
			Assert.Equal( "0.1 miles", Find<TextOdometer>( "OdometerReadout" ).Text );
			Assert.Equal( System.Drawing.Color.Black, Find<SpeedGauge>( "speedGauge" ).BackColor );
		}
	}
}
