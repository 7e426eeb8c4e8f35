/*
 * Shows an about dialog with three pieces of content: the version from the assembly's full name,
 * body text from an embedded resource, and a total-usage figure from an Odometer handed in after
 * construction. Assigning the odometer subscribes to its PropertyChanged event. Each TotalDistance
 * change, and each DistanceUnit change, reformats the usage label through a converter picked by
 * the current unit. UpdateReadout reaches the UI thread through a delegate cached in the
 * constructor, and the Closed handler removes the subscription.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace SpeedTracker
{
	/// <summary>
	/// Summary description for AboutForm.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtAbout;
		private System.Windows.Forms.Label txtVersion;
		private System.Windows.Forms.MenuItem miClose;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label txtUsage;
		private Odometer _totalUsageOdometer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructors

		/// <summary>
		/// InitializeComponent has to run first because both text setters write into controls it
		/// creates.
		/// </summary>
		public AboutForm()
		{
			// Required designer method
			InitializeComponent();

			// Set the version string
			SetVersionText();

			// Set the about text
			SetAboutText();

			// Delegate used to update the readout from another thread
			_updateReadout = new VoidDelegate( UpdateReadout );
		}
		#endregion

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miClose = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.txtAbout = new System.Windows.Forms.TextBox();
			this.txtVersion = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtUsage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add( this.miClose );
			// 
			// miClose
			// 
			this.miClose.Text = "&Close";
			this.miClose.Click += new System.EventHandler(this.miClose_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ( (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Font = new System.Drawing.Font( "Tahoma", 12F );
			this.label1.Location = new System.Drawing.Point( 3, 0 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 234, 30 );
			this.label1.Text = "About SpeedTracker";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtAbout
			// 
			this.txtAbout.Anchor = ( (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right) );
			this.txtAbout.Location = new System.Drawing.Point( 3, 33 );
			this.txtAbout.Multiline = true;
			this.txtAbout.Name = "txtAbout";
			this.txtAbout.ReadOnly = true;
			this.txtAbout.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAbout.Size = new System.Drawing.Size( 234, 182 );
			this.txtAbout.TabIndex = 1;
			// 
			// txtVersion
			// 
			this.txtVersion.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right) );
			this.txtVersion.Location = new System.Drawing.Point( 3, 248 );
			this.txtVersion.Name = "txtVersion";
			this.txtVersion.Size = new System.Drawing.Size( 234, 20 );
			this.txtVersion.Text = "Ver:";
			// 
			// label2
			// 
			this.label2.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) );
			this.label2.Location = new System.Drawing.Point( 3, 228 );
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size( 87, 20 );
			this.label2.Text = "Total Usage:";
			// 
			// txtUsage
			// 
			this.txtUsage.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right) );
			this.txtUsage.Location = new System.Drawing.Point( 96, 228 );
			this.txtUsage.Name = "txtUsage";
			this.txtUsage.Size = new System.Drawing.Size( 141, 20 );
			// 
			// AboutForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size( 240, 268 );
			this.Controls.Add( this.txtUsage );
			this.Controls.Add( this.label2 );
			this.Controls.Add( this.txtVersion );
			this.Controls.Add( this.txtAbout );
			this.Controls.Add( this.label1 );
			this.Menu = this.mainMenu1;
			this.Name = "AboutForm";
			this.Text = "About";
			this.Closed += new System.EventHandler(this.AboutForm_Closed);
			this.ResumeLayout( false );

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Properties

		/// <summary>
		/// The first converter name is always "kilometer"; the second is "kilometer" only for
		/// DistanceUnit.Kilometers and "mile" for any other unit.
		/// </summary>
		private SpeedTracker.Converters.ConverterBase CurrentConverter
		{
			get
			{
				return SpeedTracker.Converters.ConverterCatalog.GetConverter( "kilometer", 
					this._distanceUnit == DistanceUnit.Kilometers ? "kilometer" : "mile" );
			}
		}

		private System.Text.RegularExpressions.Regex versionRegex = new System.Text.RegularExpressions.Regex("Version=(?<ver>\\d+\\.\\d+\\.\\d+\\.\\d+)" );
		private DistanceUnit _distanceUnit = DistanceUnit.Kilometers;
		private VoidDelegate _updateReadout = null;

		public Odometer TotalUsageOdometer
		{
			// The value must be non-null because it is subscribed to at once; the label is then
			// filled right away rather than at the first change.
			set 
			{
				_totalUsageOdometer = value;
				_totalUsageOdometer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( this._totalUsageOdometer_PropertyChanged );
				UpdateReadout();
			}
		}

		private void _totalUsageOdometer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if ( e.PropertyName.Equals( "TotalDistance" ) )
			{
				UpdateReadout();
			}
		}

		public DistanceUnit DistanceUnit
		{
			get 
			{ 
				return _distanceUnit;
			}
			set 
			{ 
				_distanceUnit = value;
				UpdateReadout();
			}
		}
		

		private void UpdateReadout()
		{
			string unitText = this._distanceUnit == DistanceUnit.Miles ? "miles" : "kilometers";

			// Off the UI thread, Invoke runs this same method synchronously on the UI thread,
			// where InvokeRequired is false and the label is written; a converted total of 12.34
			// shows as "12.3 kilometers".
			if ( this.InvokeRequired )
				this.Invoke( _updateReadout );
			else
			{
				if ( _totalUsageOdometer != null )
				{
					this.txtUsage.Text = 
						String.Format( "{0:0.0} {1}", 
						CurrentConverter.Convert( this._totalUsageOdometer.TotalDistance, typeof(double),null,null), 
						unitText );
				}
			}
		}

		#endregion

		private void SetVersionText()
		{
			System.Text.RegularExpressions.Match m = versionRegex.Match( this.GetType().Assembly.FullName );
			
			// Without a four-part version in the assembly name, the label is left blank.
			if ( m.Success )
			{
				txtVersion.Text = String.Format( "Ver:{0}", m.Groups[ "ver" ].Value );
			}
			else
			{
				txtVersion.Text = "";
			}
		}

		private void SetAboutText()
		{
			// If no resource has this exact name, the stream is null and the StreamReader
			// constructor throws; disposing the reader also closes the stream.
			System.IO.Stream aboutTextStream = this.GetType().Assembly.GetManifestResourceStream( 
				"SpeedTracker.About.txt" );

			using ( System.IO.StreamReader streamReader = new System.IO.StreamReader( aboutTextStream ) )
			{
				txtAbout.Text = streamReader.ReadToEnd();
			}
		}

		#region Event overrides

		private void miClose_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void AboutForm_Closed(object sender, EventArgs e)
		{
			if ( this._totalUsageOdometer != null )
			{
				// A freshly built delegate removes the earlier one because delegates compare equal
				// by target and method.
				this._totalUsageOdometer.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( this._totalUsageOdometer_PropertyChanged );
			}
		}

		#endregion
	}
}
