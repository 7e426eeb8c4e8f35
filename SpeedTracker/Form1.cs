/*
 * Main speedometer window: it subscribes to a GPS location provider, moves each update onto the UI
 * thread, and feeds valid fixes into a trip odometer, a lifetime odometer, the speed gauge and an
 * optional coordinate label. User choices are stored in AppSettings, and the settings'
 * PropertyChanged event drives the Apply methods that restyle and rescale the controls, so menu
 * handlers only write settings. A 4-second timer switches the display back to the no-fix text once
 * valid fixes stop. On closing, both odometer totals are copied into the settings and saved before
 * the provider is stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using SpeedTracker.Common;
using SpeedTracker.Converters;

namespace SpeedTracker
{
    public class Form1 : Form, IDisposable
    {
        /// <summary>
        /// Created in the constructor, started in Form1_Load and stopped in Shutdown.
        /// </summary>
        private readonly GpsLocationProvider _currentLocationProvider;
        /// <summary>
        /// Holds the same delegate that is subscribed in Form1_Load, so the handler can re-post
        /// itself through BeginInvoke when it runs on the provider's thread.
        /// </summary>
        private EventHandler<LocationUpdatedEventArgs> _locationUpdatedHandler;
        private AppSettings _settings;

        /// <summary>
        /// Makes Shutdown run once: Close raises Closing, which calls Shutdown again, and the flag
        /// turns that second call into a no-op. Once set, it also makes location callbacks return
        /// without touching controls.
        /// </summary>
        private bool _isShuttingDown;

        private Location _previousLocation;
        /// <summary>
        /// Sliding window of recent fixes: once it holds 5, each valid update dequeues the oldest
        /// before enqueuing the new one, so the count stays at 5 and comparisons span five fixes
        /// back.
        /// </summary>
        private readonly Queue<Location> _previousLocationList;

        private static string m_appSku = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// Base64 RSA public modulus, decoded into RSAParameters in PassesInstallValidation.
        /// </summary>
        private static string m_certModulus = "g26T2qnMKdyfWSaI5JOdzQ7/TRJjFHHr7U+i0KP9SSGK07fmW3B+oatjiQFJwxHrJlLIYkmNiA645cygc1WFtNqfr/O5TRCYt+i4U8UAnkhlClVasccywhRnHEpYqEs/qfcAwtv8o3GURtHC8kWSOFy5YJIqDjwantsjyIrDEiE=";
        private static string m_certExponent = "AQAB";


        /// <summary>
        /// Picks a converter from kilometers to the preferred unit. It is looked up again on every
        /// access, so a unit change affects the next location update; any unit other than Miles or
        /// Kilometers gets the identity converter.
        /// </summary>
        private ConverterBase SpeedConversion
        {
            get
            {
                ConverterBase converter = null;
                switch (Settings.PreferredDistanceUnit)
                {
                    case DistanceUnit.Miles:
                        converter = ConverterCatalog.GetConverter("kilometer", "mile");
                        break;
                    case DistanceUnit.Kilometers:
                        converter = ConverterCatalog.GetConverter("kilometer", "kilometer");
                        break;
                    default:
                        converter = ConverterCatalog.GetConverter("identity", "identity");
                        break;
                }
                return converter;
            }
        }

        /// <summary>
        /// Shown at startup and by the timeout tick. The handlers compare the label text against it
        /// so that an invalid fix does not wipe the no-fix message.
        /// </summary>
        private const string NoFixText = "Waiting on GPS Fix...";
        private Odometer _tripOdometer = null;
        private Odometer _totalUsageOdometer = null;
        /// <summary>
        /// Ten seconds. LocationTimeout_Tick checks it every 4000 ms, so the no-fix text appears
        /// between about 10 and 14 seconds after the last valid fix.
        /// </summary>
        private readonly TimeSpan LocationTimeOut = new TimeSpan(0, 0, 0, 10);

        /// <summary>
        /// Created lazily. The change handler is attached before TotalDistance is seeded from the
        /// saved AccumulatedDistance, so any notification raised by that assignment already reaches
        /// OdometerReadout.
        /// </summary>
        private Odometer TripOdometer
        {
            get
            {
                if (_tripOdometer == null)
                {
                    _tripOdometer = new Odometer();
                    _tripOdometer.PropertyChanged += TripOdometer_PropertyChanged;
                    _tripOdometer.TotalDistance = Settings.AccumulatedDistance;
                }
                return _tripOdometer;
            }
        }

        /// <summary>
        /// Lifetime distance, seeded from the saved TotalUsageDistance. No change handler is
        /// attached here; the About dialog receives this same instance.
        /// </summary>
        private Odometer TotalUsageOdometer
        {
            get
            {
                if (_totalUsageOdometer == null)
                {
                    _totalUsageOdometer = new Odometer();
                    _totalUsageOdometer.TotalDistance = Settings.TotalUsageDistance;
                }
                return _totalUsageOdometer;
            }
        }

        /// <summary>
        /// Mirrors only TotalDistance changes into OdometerReadout; other property names are
        /// ignored.
        /// </summary>
        private void TripOdometer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TotalDistance":
                    OdometerReadout.Value = TripOdometer.TotalDistance;
                    break;
            }
        }

        /// <summary>
        /// The first access loads the settings and hooks _settings_PropertyChanged, so every later
        /// setter call from the menu handlers is routed through that switch.
        /// </summary>
        private AppSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = AppSettings.GetSettings();
                    _settings.PropertyChanged += _settings_PropertyChanged;
                }
                return _settings;
            }
        }

        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        // int dwDeviceIDVersion: This specifies the version of the return Hash. As this is the first 
        //version of the hash, dwDeviceIDVersion = 1.
        private static extern int GetDeviceUniqueID([In, Out] byte[] appdata, int cbApplictionData, int dwDeviceIDVersion, [In, Out] byte[] deviceIDOuput, out uint pcbDeviceIDOutput);

        /// <summary>
        /// Hex-encodes the 20-byte device hash with two lowercase digits per byte, giving a
        /// 40-character string. The native return code and the reported output length are not
        /// checked, so all 20 buffer bytes are formatted.
        /// </summary>
        public static string GetUniqueDeviceID()
        {
            // Encoding.Unicode yields UTF-16 bytes, so the byte count passed next is twice the
            // character count.
            byte[] appData = System.Text.Encoding.Unicode.GetBytes("Marketplace");
            int cbApplictionData = appData.Length;
            byte[] deviceOuput = new byte[20];
            uint cpDeviceIDOutput = 20;

            GetDeviceUniqueID(appData, cbApplictionData, 1, deviceOuput, out cpDeviceIDOutput);

            var sb = new System.Text.StringBuilder();

            foreach (byte b in deviceOuput)
            {
                // For example, byte 10 becomes "0a" and byte 255 becomes "ff".
                sb.Append(string.Format("{0:x2}", b));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads a stored signature named by the SKU under a per-user license key, builds
        /// "lowercase SKU + space + device id", and verifies it against the embedded public key.
        /// Any exception returns false. For example, OpenSubKey returns null for a missing key, and
        /// GetValue then throws.
        /// </summary>
        private static bool PassesInstallValidation()
        {
            try
            {
                RegistryKey RootKey = Registry.CurrentUser.OpenSubKey("Security\\Software\\Microsoft\\Marketplace\\Licenses\\", false);

                // A value that is missing or not binary becomes null through the as-cast, and the
                // check below then returns false.
                byte[] InstallTimeStampArr = RootKey.GetValue(m_appSku) as byte[];

                //This is the string verification the Cert signed us (<appsku> + <spc>)
                string strVerify = m_appSku.ToLower() + " " + Form1.GetUniqueDeviceID();

                //Verify out strVerify against the Signed Date. We use the hard coded Redist Cert public key here.
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                // Only the modulus and exponent are set, so this provider holds a public key and
                // can verify but not sign.
                RSAParameters Params = new RSAParameters();
                Params.Modulus = System.Convert.FromBase64String(m_certModulus);
                Params.Exponent = System.Convert.FromBase64String(m_certExponent);
                RSA.ImportParameters(Params);

                // ASCII is enough because the lowercase SKU, the space and the hex id are all
                // ASCII characters.
                byte[] byteData = System.Text.Encoding.ASCII.GetBytes(strVerify);
                // VerifyData hashes byteData with SHA-1 and checks InstallTimeStampArr as the RSA
                // signature over that hash.
                if (InstallTimeStampArr == null || !RSA.VerifyData(byteData, new SHA1CryptoServiceProvider(), InstallTimeStampArr))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The provider is only constructed here; it starts in Form1_Load after the settings have
        /// been applied. The 5 given to the Queue is only its initial capacity.
        /// </summary>
        public Form1()
        {
            _currentLocationProvider = new GpsLocationProvider();

            _isShuttingDown = false;
            _previousLocation = new Location { IsLocationValid = false };
            _previousLocationList = new Queue<Location>(5);

            InitializeComponent();
        }

        /// <summary>
        /// Pushes every setting into the UI once, at load; later changes arrive one by one through
        /// _settings_PropertyChanged. The trigger distance is applied only here, because the change
        /// switch has no case for it.
        /// </summary>
        private void ApplyAll()
        {
            ApplyDistanceUnit();
            ApplyKeepAwake();
            ApplyColorMode();
            ApplyMajorMarkerInterval();
            ApplyHighSpeed();
            ApplyMaxSpeed();
            ApplyShowCoordinates();
            ApplyMinOdometerTriggerDistance();
        }

        /// <summary>
        /// Both odometers share the same minimum trigger distance.
        /// </summary>
        private void ApplyMinOdometerTriggerDistance()
        {
            TripOdometer.MinOdometerTriggerDistance = Settings.MinOdometerTriggerDistance;
            TotalUsageOdometer.MinOdometerTriggerDistance = Settings.MinOdometerTriggerDistance;
        }

        /// <summary>
        /// Clears both check marks and then sets the matching one. For any other unit, both stay
        /// unchecked and the readout keeps its previous converter and unit text.
        /// </summary>
        private void ApplyDistanceUnit()
        {
            miMiles.Checked = miKilometers.Checked = false;
            switch (Settings.PreferredDistanceUnit)
            {
                case DistanceUnit.Miles:
                    miMiles.Checked = true;
                    OdometerReadout.UnitText = "miles";
                    OdometerReadout.Converter = ConverterCatalog.GetConverter(new ConversionUnitNames("kilometer", "mile"));
                    break;
                case DistanceUnit.Kilometers:
                    miKilometers.Checked = true;
                    OdometerReadout.UnitText = "kilometers";
                    OdometerReadout.Converter = ConverterCatalog.GetConverter(new ConversionUnitNames("kilometer", "kilometer"));
                    break;
            }
            // Reassigns the unchanged value so that the setter runs again after Converter and
            // UnitText were swapped.
            OdometerReadout.Value = OdometerReadout.Value;
        }

        /// <summary>
        /// While enabled, the 1000 ms timer resets the system idle timer on each tick.
        /// </summary>
        private void ApplyKeepAwake()
        {
            KeepAwakeTimer.Enabled = Settings.KeepDeviceAwake;
            miKeepAwake.Checked = Settings.KeepDeviceAwake;
        }

        private void ApplyColorMode()
        {
            switch (Settings.CurrentColorMode)
            {
                case AppSettings.ColorMode.Day:
                    SetDayColors();
                    break;
                case AppSettings.ColorMode.Night:
                    SetNightColors();
                    break;
            }
        }

        /// <summary>
        /// When coordinates are hidden, the label is cleared unless it shows the no-fix text, so
        /// that status stays visible. Turning coordinates on changes nothing here; the next valid
        /// fix writes them.
        /// </summary>
        private void ApplyShowCoordinates()
        {
            if (!Settings.ShowCoordinates)
            {
                if (!txtNoFix.Text.Equals(NoFixText))
                    txtNoFix.Text = string.Empty;
            }
            miShowLocation.Checked = Settings.ShowCoordinates;
        }

        /// <summary>
        /// Settings.HighSpeed is treated as km/h. In miles mode the result is truncated: if the
        /// km-to-mile converter gives 62.14 for 100, the gauge gets 62. The boxed result must be
        /// unboxed to double before the int cast, because a direct (int) on a boxed double throws
        /// InvalidCastException.
        /// </summary>
        private void ApplyHighSpeed()
        {
            if (Settings.PreferredDistanceUnit == DistanceUnit.Miles)
            {
                // Convert our KPH gauge to mph manually
                speedGauge.HighSpeed = (int)(double)ConverterCatalog.GetConverter("kilometer", "mile").Convert(
                                                                            Settings.HighSpeed, typeof(double), null, null);
            }
            else
            {
                speedGauge.HighSpeed = Settings.HighSpeed;
            }
        }

        /// <summary>
        /// Same conversion and truncation as ApplyHighSpeed, applied to the gauge's full-scale
        /// reading.
        /// </summary>
        private void ApplyMaxSpeed()
        {
            if (Settings.PreferredDistanceUnit == DistanceUnit.Miles)
            {
                // Convert our KPH gauge to mph manually
                speedGauge.MaximumReading = (int)(double)ConverterCatalog.GetConverter("kilometer", "mile").Convert(
                                                                            Settings.MaxSpeed, typeof(double), null, null);
            }
            else
            {
                speedGauge.MaximumReading = Settings.MaxSpeed;
            }
        }

        private void ApplyMajorMarkerInterval()
        {
            speedGauge.MajorMarkInterval = Settings.MajorMarkerInterval;
        }

        /// <summary>
        /// A unit change also reapplies high and max speed, because the gauge scale is in display
        /// units. Property names without a case are ignored.
        /// </summary>
        void _settings_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "ShowCoordinates":
                    ApplyShowCoordinates();
                    break;
                case "PreferredDistanceUnit":
                    ApplyDistanceUnit();
                    // Need to adjust our high and max speed for conversion
                    ApplyHighSpeed();
                    ApplyMaxSpeed();
                    break;
                case "KeepDeviceAwake":
                    ApplyKeepAwake();
                    break;
                case "CurrentColorMode":
                    ApplyColorMode();
                    break;
                case "MaxSpeed":
                    ApplyMaxSpeed();
                    break;
                case "HighSpeed":
                    ApplyHighSpeed();
                    break;
                case "MajorMarkerInterval":
                    ApplyMajorMarkerInterval();
                    break;
            }
        }

        private Control FindControl(string target)
        {
            return FindControl(this, target);
        }

        /// <summary>
        /// Breadth-first search: it checks every control on one level for the name, then replaces
        /// the list with all of their children. The first match in level order wins, and null is
        /// returned when a level comes up empty.
        /// </summary>
        private static Control FindControl(Control root, string target)
        {
            if (root.Name == target) return root;

            var queue = new List<Control> { root };
            while (queue.Count > 0)
            {
                var control = queue.FirstOrDefault(x => x.Name == target);
                if (control != null) return control;
                queue = queue.SelectMany(x => x.Controls.Cast<Control>()).ToList();
            }

            return null; // No control was found
        }

        /// <summary>
        /// Day and night color sets keep the two menu check marks mutually exclusive.
        /// </summary>
        private void SetDayColors()
        {
            speedGauge.BackColor = Color.White;
            speedGauge.MajorMarkerColor = Color.Blue;
            speedGauge.MinorMarkerColor = Color.Blue;
            speedGauge.HighSpeedMarkerColor = Color.Red;

            OdometerReadout.BackColor = Color.White;
            OdometerReadout.ForeColor = Color.Black;

            txtNoFix.BackColor = Color.White;
            txtNoFix.ForeColor = Color.Black;

            miNightColors.Checked = false;
            miDayColors.Checked = true;
        }

        private void SetNightColors()
        {
            speedGauge.BackColor = Color.Black;
            speedGauge.MajorMarkerColor = Color.BlueViolet;
            speedGauge.MinorMarkerColor = Color.BlueViolet;
            speedGauge.HighSpeedMarkerColor = Color.Gray;

            OdometerReadout.BackColor = Color.Black;
            OdometerReadout.ForeColor = Color.Gray;

            txtNoFix.BackColor = Color.Black;
            txtNoFix.ForeColor = Color.Red;

            miDayColors.Checked = false;
            miNightColors.Checked = true;
        }

        /// <summary>
        /// The handler is detached before the provider stops, so no further updates are delivered
        /// to this form. The KeepAwake timer is disabled so the idle timer stops being reset.
        /// </summary>
        protected void Shutdown()
        {
            if (!_isShuttingDown)
            {
                _isShuttingDown = true;
                KeepAwakeTimer.Enabled = false;
                _currentLocationProvider.LocationUpdated -= currentLocationProvider_LocationUpdated;
                _currentLocationProvider.Stop();
                Close();
            }
        }

        /// <summary>
        /// Settings are applied before the provider starts, so the first update meets a configured
        /// gauge. The handler is stored in _locationUpdatedHandler in the same expression that
        /// subscribes it.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            ApplyAll();
            _currentLocationProvider.LocationUpdated += _locationUpdatedHandler = currentLocationProvider_LocationUpdated;
            _currentLocationProvider.Start();

            if (!Form1.PassesInstallValidation())
            {
            }
        }

        /// <summary>
        /// Can run on the provider's thread or on the UI thread. Off the UI thread it only re-posts
        /// itself, and the actual work happens on the posted call.
        /// </summary>
        private void currentLocationProvider_LocationUpdated(object sender, LocationUpdatedEventArgs e)
        {
            if (!_isShuttingDown)
            {
                //------
                //NOTE:
                //------
                // Wrapped in  a try.. catch right now because the App seems to ocassionally crash with an ObjectDispose Exception...  
                // I haven't figured why that is yet, but my thought is that when the phone goes into sleep mode it also disables all the 
                // threads running on it. Therefore, the GpsLocationProvider thread (which is a lower level thread in the App) could be 
                // sleeping while the upper layer code has already dispose it. Ultimately, we have a race condition where the GPS thread
                // is calling BeginInvoke and it tries to access a disposed Form 
                // (BeginInvoke is the cross-thread communication mechanism).
                try
                {
                    if (this.InvokeRequired && _isShuttingDown == false)
                    {
                        this.BeginInvoke(_locationUpdatedHandler, new object[] { this, e });
                    }
                    else
                    {
                        // An invalid fix clears the label unless the label already shows the
                        // no-fix text, which is then left in place.
                        if (!e.NewLocation.IsLocationValid && !txtNoFix.Text.Equals(NoFixText))
                        {
                            txtNoFix.Text = string.Empty;
                        }
                        else if (e.NewLocation.IsLocationValid)
                        {
                            // Refreshing the timestamp keeps LocationTimeout_Tick from showing the
                            // no-fix text while valid fixes keep arriving.
                            LastLocationTimeoutReset();
                            TripOdometer.RegisterNewLocation(e.NewLocation);
                            TotalUsageOdometer.RegisterNewLocation(e.NewLocation);
                            float smoothedSpeed = 0;
                            // Only with five stored fixes: it measures speed in the preferred unit
                            // and distance in kilometers from the oldest of them to the new fix.
                            if (_previousLocationList.Count > 4)
                            {
                                var oldestLocation = _previousLocationList.Dequeue();
                                smoothedSpeed = (float)Utility.CalcSpeed(oldestLocation, e.NewLocation, _settings.PreferredDistanceUnit);
                                _totalDistance += Utility.CalcDistance(oldestLocation, e.NewLocation, DistanceUnit.Kilometers);
                            }
                            // The speed goes in as a boxed double and comes back as an object
                            // converted to float. The gauge later truncates it, for example 57.9
                            // shows as 57.
                            float speed = Convert.ToSingle(SpeedConversion.Convert(Convert.ToDouble(e.NewLocation.Speed), typeof(Double), null, null));
                            float speedToUse = e.NewLocation.IsLocationValid ? speed : smoothedSpeed;
                            // -----------------SPEED TEST ----
                            speedGauge.Value = (int)speedToUse;

                            // Invariant culture keeps the decimal point a dot on any device
                            // locale, so the comma between the two values stays unambiguous, for
                            // example "Location:(12.3456789,-98.7654321)".
                            if (Settings.ShowCoordinates)
                            {
                                //-------------- LAT/LON TEST ----
                                txtNoFix.Text = string.Format(CultureInfo.InvariantCulture, "Location:({0:0.0000000},{1:0.0000000})",
                                                                                            e.NewLocation.Latitude, e.NewLocation.Longitude);
                            }
                            else
                            {
                                txtNoFix.Text = string.Empty;
                            }
                            // Enqueued last, so the current fix is never compared with itself as
                            // the oldest entry.
                            _previousLocationList.Enqueue(e.NewLocation);
                        }
                    }
                }
                catch
                {
                    // ----------------Catch it so it doesn't crash--
                }
            }
        }

        private void LastLocationTimeoutReset()
        {
            _lastLocationFound = DateTime.Now;
        }

        /// <summary>
        /// Resets only the trip odometer; the lifetime total is left as it is. The stored
        /// AccumulatedDistance changes only when the form closes.
        /// </summary>
        private void ResetOdometer()
        {
            TripOdometer.TotalDistance = 0;
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Shutdown();
        }

        /// <summary>
        /// Menu handlers only write settings; the controls are updated by
        /// _settings_PropertyChanged.
        /// </summary>
        private void miMiles_Click(object sender, EventArgs e)
        {
            Settings.PreferredDistanceUnit = DistanceUnit.Miles;
        }

        private void miKilometers_Click(object sender, EventArgs e)
        {
            Settings.PreferredDistanceUnit = DistanceUnit.Kilometers;
        }

        private void KeepAwakeTimer_Tick(object sender, EventArgs e)
        {
            CoreDLL.SystemIdleTimerReset();
        }

        /// <summary>
        /// Toggles the setting; ApplyKeepAwake then starts or stops the timer and updates the check
        /// mark.
        /// </summary>
        private void miKeepAwake_Click(object sender, EventArgs e)
        {
            Settings.KeepDeviceAwake = !Settings.KeepDeviceAwake;
        }

        private void miDayColors_Click(object sender, EventArgs e)
        {
            Settings.CurrentColorMode = AppSettings.ColorMode.Day;
        }

        private void miNightColors_Click(object sender, EventArgs e)
        {
            Settings.CurrentColorMode = AppSettings.ColorMode.Night;
        }

        /// <summary>
        /// Totals are copied and saved before Shutdown, so on the next launch the lazy odometer
        /// getters are seeded with them.
        /// </summary>
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Settings.AccumulatedDistance = TripOdometer.TotalDistance;
            Settings.TotalUsageDistance = TotalUsageOdometer.TotalDistance;
            AppSettings.SaveSettings(Settings);
            Shutdown();
        }

        /// <summary>
        /// Setting the flag first makes any late GPS callback return early instead of touching
        /// disposed controls.
        /// </summary>
        void IDisposable.Dispose()
        {
            _isShuttingDown = true;
            base.Dispose();
        }

        /// <summary>
        /// Passes the live lifetime odometer instance and the current unit to a modal dialog.
        /// </summary>
        private void miAbout_Click(object sender, EventArgs e)
        {
            new AboutForm { TotalUsageOdometer = TotalUsageOdometer, DistanceUnit = Settings.PreferredDistanceUnit }.ShowDialog();
        }

        private void Form1_Closed(object sender, EventArgs e)
        {

        }

        private void miShowLocation_Click(object sender, EventArgs e)
        {
            Settings.ShowCoordinates = !Settings.ShowCoordinates;
        }

        private void miResetOdometer_Click(object sender, EventArgs e)
        {
            ResetOdometer();
        }

        /// <summary>
        /// Starts at MinValue, so the elapsed time exceeds the 10-second limit until a first valid
        /// fix arrives.
        /// </summary>
        private DateTime _lastLocationFound = DateTime.MinValue;

        /// <summary>
        /// Running sum, in kilometers, of the oldest-to-new distances measured in the location
        /// handler.
        /// </summary>
        private double _totalDistance = 0;

        private object SyncRoot = new object();

        /// <summary>
        /// Shows the no-fix text and zeroes the gauge once more than 10 seconds have passed since
        /// the last valid fix.
        /// </summary>
        private void LocationTimeout_Tick(object sender, EventArgs e)
        {
            if (DateTime.Now.Subtract(_lastLocationFound) > LocationTimeOut)
            {
                txtNoFix.Text = NoFixText;
                speedGauge.Value = 0;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private SpeedGauge speedGauge;
        private Timer KeepAwakeTimer;
        private MenuItem miExit;
        private MenuItem miOptions;
        private MenuItem miMiles;
        private MenuItem miKilometers;
        private MenuItem miFile;
        private MenuItem miKeepAwake;
        private MenuItem menuItem3;
        private MenuItem miNightColors;
        private MenuItem menuItem5;
        private MenuItem miDayColors;
        private MenuItem menuItem4;
        private MenuItem miAbout;
        private MenuItem miShowLocation;
        /// <summary>
        /// Displays TripOdometer's distance through the converter chosen in ApplyDistanceUnit.
        /// </summary>
        private TextOdometer OdometerReadout;
        private MenuItem miResetOdometer;
        /// <summary>
        /// Shared by the no-fix status and the coordinate text; the handlers decide which of them
        /// it shows.
        /// </summary>
        private Label txtNoFix;
        private Timer LocationTimeout;

        /// <summary>
        /// Disposes the designer container when one exists, then lets the base form release its
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menus and a 240x268 layout. Kilometers starts checked until ApplyDistanceUnit
        /// runs, the 1000 ms KeepAwake timer stays off until ApplyKeepAwake enables it, and the
        /// 4000 ms LocationTimeout timer runs from the start.
        /// </summary>
        private void InitializeComponent()
        {
            mainMenu1 = new MainMenu();
            miFile = new MenuItem();
            miExit = new MenuItem();
            miAbout = new MenuItem();
            miOptions = new MenuItem();
            miMiles = new MenuItem();
            miKilometers = new MenuItem();
            menuItem3 = new MenuItem();
            miNightColors = new MenuItem();
            miDayColors = new MenuItem();
            menuItem5 = new MenuItem();
            miKeepAwake = new MenuItem();
            miShowLocation = new MenuItem();
            menuItem4 = new MenuItem();
            miResetOdometer = new MenuItem();
            KeepAwakeTimer = new Timer();
            txtNoFix = new Label();
            OdometerReadout = new TextOdometer();
            speedGauge = new SpeedGauge();
            LocationTimeout = new Timer();
            SuspendLayout();
            // 
            // mainMenu1
            // 
            mainMenu1.MenuItems.Add(miFile);
            mainMenu1.MenuItems.Add(miOptions);
            // 
            // miFile
            // 
            miFile.MenuItems.Add(miAbout);
            miFile.MenuItems.Add(miExit);
            miFile.Text = "&File";
            // 
            // miExit
            // 
            miExit.Text = "E&xit";
            miExit.Click += miExit_Click;
            // 
            // miAbout
            // 
            miAbout.Text = "&About";
            miAbout.Click += miAbout_Click;
            // 
            // miOptions
            // 
            miOptions.MenuItems.Add(miMiles);
            miOptions.MenuItems.Add(miKilometers);
            miOptions.MenuItems.Add(menuItem3);
            miOptions.MenuItems.Add(miNightColors);
            miOptions.MenuItems.Add(miDayColors);
            miOptions.MenuItems.Add(menuItem5);
            miOptions.MenuItems.Add(miKeepAwake);
            miOptions.MenuItems.Add(miShowLocation);
            miOptions.MenuItems.Add(menuItem4);
            miOptions.MenuItems.Add(miResetOdometer);
            miOptions.Text = "&Options";
            // 
            // miMiles
            // 
            miMiles.Text = "&Miles";
            miMiles.Click += miMiles_Click;
            // 
            // miKilometers
            // 
            miKilometers.Checked = true;
            miKilometers.Text = "&Kilometers";
            miKilometers.Click += miKilometers_Click;
            // 
            // menuItem3
            // 
            menuItem3.Text = "-";
            // 
            // miNightColors
            // 
            miNightColors.Text = "Night Colours";
            miNightColors.Click += miNightColors_Click;
            // 
            // miDayColors
            // 
            miDayColors.Text = "Day Colours";
            miDayColors.Click += miDayColors_Click;
            // 
            // menuItem5
            // 
            menuItem5.Text = "-";
            // 
            // miKeepAwake
            // 
            miKeepAwake.Text = "Keep Awake";
            miKeepAwake.Click += miKeepAwake_Click;
            // 
            // miShowLocation
            // 
            miShowLocation.Text = "Show Location";
            miShowLocation.Click += miShowLocation_Click;
            // 
            // menuItem4
            // 
            menuItem4.Text = "-";
            // 
            // miResetOdometer
            // 
            miResetOdometer.Text = "&Reset Odometer";
            miResetOdometer.Click += miResetOdometer_Click;
            // 
            // KeepAwakeTimer
            // 
            KeepAwakeTimer.Interval = 1000;
            KeepAwakeTimer.Tick += KeepAwakeTimer_Tick;
            // 
            // txtNoFix
            // 
            txtNoFix.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtNoFix.Location = new Point(0, 240);
            txtNoFix.Name = "txtNoFix";
            txtNoFix.Size = new Size(240, 28);
            txtNoFix.Text = NoFixText;
            txtNoFix.TextAlign = ContentAlignment.TopCenter;
            // 
            // OdometerReadout
            // 
            OdometerReadout.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            OdometerReadout.Font = new Font("Tahoma", 20F, FontStyle.Regular);
            OdometerReadout.Location = new Point(0, 209);
            OdometerReadout.Name = "OdometerReadout";
            OdometerReadout.Size = new Size(240, 36);
            OdometerReadout.Text = "OdometerReadout";
            OdometerReadout.TextAlign = ContentAlignment.TopCenter;
            // 
            // speedGauge
            // 
            speedGauge.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            speedGauge.BackColor = Color.Black;
            speedGauge.GaugeMetricsChanged = false;
            speedGauge.HighSpeedMarkerColor = Color.Red;
            speedGauge.Location = new Point(0, 0);
            speedGauge.MajorMarkerColor = Color.Blue;
            speedGauge.MajorMarkInterval = 5;
            speedGauge.MaximumReading = 140D;
            speedGauge.MinorMarkerColor = Color.FromArgb(128, 128, 255);
            speedGauge.Name = "speedGauge";
            speedGauge.NeedleColor = Color.Empty;
            speedGauge.NormalTextColor = Color.Empty;
            speedGauge.Size = new Size(240, 209);
            speedGauge.TabIndex = 0;
            speedGauge.Value = 0;
            // 
            // LocationTimeout
            // 
            LocationTimeout.Enabled = true;
            LocationTimeout.Interval = 4000;
            LocationTimeout.Tick += LocationTimeout_Tick;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            ClientSize = new Size(240, 268);
            Controls.Add(txtNoFix);
            Controls.Add(OdometerReadout);
            Controls.Add(speedGauge);
            Menu = mainMenu1;
            Name = "Form1";
            Text = "SpeedTracker";
            Load += Form1_Load;
            Closed += Form1_Closed;
            Closing += Form1_Closing;
            ResumeLayout(false);
        }
    }
}
