/*
 * Draws a dial gauge made of a 270-degree arc of tick-mark polygons, a two-triangle needle, and an
 * LedReadout child centred in the dial that shows the value as digits. Geometry is worked out
 * ahead of painting and cached as Shape arrays: ResetGauge builds the tick marks and places the
 * LED, and ResetReadout builds the needle from Value. Setters for layout-related properties only
 * set GaugeMetricsChanged, and the next paint rebuilds the marks through RenderGauge. OnResize
 * rebuilds both shape sets at once and drops the back buffer. OnPaint fills every cached polygon
 * into an off-screen bitmap and copies that bitmap to the screen in one draw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SpeedTracker
{
	/// <summary>
	/// Holds one polygon: its vertices and the colour OnPaint fills it with.
	/// </summary>
	class Shape
	{
		private Point[] _pointList;
		public Point[] PointList
		{
			get { return _pointList; }
			set { _pointList = value; }
		}

		private Color _fillColor;
		public Color FillColor
		{
			get { return _fillColor; }
			set { _fillColor = value; }
		}

		private Color _penColor;
		public Color PenColor
		{
			get { return _penColor; }
			set { _penColor = value; }
		}
	}

    public class SpeedGauge : System.Windows.Forms.Control
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// One Shape array per tick index from 0 through MaximumReading, each holding a single
        /// polygon.
        /// </summary>
        private Shape[][] _markerList = null;
        /// <summary>
        /// Two needle triangles, created on the first ResetReadout call and reshaped in place on
        /// every later call.
        /// </summary>
        private Shape[]   _readoutIndicator = null;
        private int       _highSpeed = 70;
        private double    _maximumReading = 100;
        private int       _majorMarkInterval = 5;
        private int       _value = 0;
        /// <summary>
        /// Sized to the client area and created lazily in OnPaint; it is disposed on resize and on
        /// disposal so that the next paint makes one of the current size.
        /// </summary>
        private Bitmap    _offBitmap = null;

        /// <summary>
        /// These colour fields are public, so writing them directly skips SetAsModified and the
        /// marks keep their old colours until something else flags a rebuild.
        /// </summary>
        public  Color     _majorMarkerColor;
        public  Color     _minorMarkerColor;
        public  Color     _highSpeedMarkerColor;
        public  Color     _needleColor;
        public  Color     _normalTextColor;

        private bool      _gaugeMetricsChanged;
		private LedReadout _ledReadout;

        /// <summary>
        /// The LED is a child control and draws itself over the dial; its size and position are set
        /// in ResetGauge.
        /// </summary>
        public SpeedGauge()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_ledReadout = new LedReadout();
			_ledReadout.Name = "_ledReadout";
			this.Controls.Add( _ledReadout );
			_ledReadout.DigitCount = 3;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null )
                    components.Dispose();
                // Disposal also frees the back-buffer bitmap.
                DestroyBackBuffer();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        private void ResetReadout()
		{
			if ( this._readoutIndicator == null )
			{
				this._readoutIndicator = new Shape[2];
				this._readoutIndicator[0] = new Shape();
				this._readoutIndicator[1] = new Shape();
				this._readoutIndicator[0].PointList = new Point[3];
				this._readoutIndicator[1].PointList = new Point[3];
			
				this._readoutIndicator[0].FillColor =
					Color.FromArgb( 128, 128, 255 );
				this._readoutIndicator[1].FillColor =
					Color.FromArgb( 224, 224, 255 );
			}

			// The needle angle starts at 3π/4 and advances one markerSep per unit of Value, where
			// markerSep spreads 3π/2 over floor(MaximumReading + 1) steps. With MaximumReading 100
			// there are 101 steps of about 0.0467 rad, so Value 50 gives about 4.69 rad. With
			// screen y pointing down, that puts the tip almost straight above the centre.
			float radius = Math.Min( Width, Height ) / 2.0f;
			int   centerX = Width / 2;
			int   centerY = Height / 2;

			int markerCount = (int)Math.Floor( MaximumReading + 1 );
			float markerSep   = (float)(3*Math.PI/2)/markerCount;
			// Angular half-width of a needle base: two steps on either side of the tip direction.
			float halfMarker  = markerSep*2;
			float markerPos   = (float)(3*Math.PI/4.0) + this.Value*markerSep;

			// The dark triangle has its tip at 0.85 of the radius and its base corners at 0.75.
			// The light one reaches 0.90, with base corners at 0.70 spread 1.1 times as wide.
			// OnPaint fills them in index order, so the light one is drawn over the dark one.
			this._readoutIndicator[0].PointList[0].X = centerX + (int)(Math.Cos( markerPos ) * radius*0.85f);
			this._readoutIndicator[0].PointList[0].Y = centerY + (int)(Math.Sin( markerPos ) * radius*0.85f);
			this._readoutIndicator[0].PointList[1].X = centerX + (int)(Math.Cos( markerPos + halfMarker ) * radius*0.75f);
			this._readoutIndicator[0].PointList[1].Y = centerY + (int)(Math.Sin( markerPos + halfMarker ) * radius*0.75f);
			this._readoutIndicator[0].PointList[2].X = centerX + (int)(Math.Cos( markerPos - halfMarker ) * radius*0.75f);
			this._readoutIndicator[0].PointList[2].Y = centerY + (int)(Math.Sin( markerPos - halfMarker ) * radius*0.75f);

			this._readoutIndicator[1].PointList[0].X = centerX + (int)(Math.Cos( markerPos ) * radius*0.90f);
			this._readoutIndicator[1].PointList[0].Y = centerY + (int)(Math.Sin( markerPos ) * radius*0.90f);
			this._readoutIndicator[1].PointList[1].X = centerX + (int)(Math.Cos( markerPos + halfMarker*1.1 ) * radius*0.70f);
			this._readoutIndicator[1].PointList[1].Y = centerY + (int)(Math.Sin( markerPos + halfMarker*1.1 ) * radius*0.70f);
			this._readoutIndicator[1].PointList[2].X = centerX + (int)(Math.Cos( markerPos - halfMarker*1.1 ) * radius*0.70f);
			this._readoutIndicator[1].PointList[2].Y = centerY + (int)(Math.Sin( markerPos - halfMarker*1.1 ) * radius*0.70f);
		}

        /// <summary>
        /// Called when a property is changed so we'll
        /// know to regenerate our points
        /// </summary>
        private void SetAsModified()
        {
            this.GaugeMetricsChanged = true;
        }

		/// <summary>
		/// Recalculate gauge points
		/// </summary>
        private void ResetGauge( int width, int height )
        {
            float radius = Math.Min( width, height ) / 2.0f;
            int   centerX = width / 2;
            int   centerY = height / 2;

			// d is the smaller side: a 240 by 200 control gives d = 200, so the LED is 100 by 66
			// at left 70, top 67, centred on (120, 100).
			int d = Math.Min( width, height );

			// Update LED
			_ledReadout.Width = d / 2;
			_ledReadout.Height = d / 3;
			_ledReadout.Left = centerX - (_ledReadout.Width / 2);
			_ledReadout.Top = centerY - (_ledReadout.Height / 2);
        

            // Each mark's quad spans radPerDivision (2π over MaximumReading) from its start angle,
            // while start angles step by markerSep, the same spacing ResetReadout uses for the
            // needle.
            float radPerDivision = (float)((2.0 * Math.PI) / _maximumReading);
            
            int markerCount = (int)Math.Floor( MaximumReading + 1 );
            // The outer array is reallocated only when the mark count changes, but every entry is
            // rebuilt on each call.
            if ( _markerList == null || _markerList.Length != markerCount )
            {
                _markerList = new Shape[markerCount][];
            }

            float markerSep = (float)((3*Math.PI)/2)/markerCount;
            float pos = (float)(3*Math.PI/4.0);
            
            // For non-negative readings, (int)_maximumReading equals markerCount - 1, so every
            // slot gets filled.
            for ( int i = 0; i <= (int)_maximumReading; i++ )
            {
                _markerList[i] = new Shape[1];
                _markerList[i][0] = new Shape();

				int outerStartX, outerStartY,
					innerStartX, innerStartY,
					innerEndX, innerEndY,
					outerEndX, outerEndY;

				Color clr;

                // MajorMarkInterval must be non-zero or this modulus throws. Index 0 and each
                // multiple of the interval get a major mark that reaches in to 0.8 of the radius;
                // the other marks reach only to 0.9.
                if ( (i%MajorMarkInterval)==0 )
                {
                    outerStartX = centerX + (int)(Math.Cos( pos ) * radius);
                    outerStartY = centerY + (int)(Math.Sin( pos ) * radius);
                    innerStartX = centerX + (int)(Math.Cos( pos ) * radius*0.8f);
                    innerStartY = centerY + (int)(Math.Sin( pos ) * radius*0.8f);
                    innerEndX = centerX + (int)(Math.Cos( pos + radPerDivision ) * radius*0.8f);
                    innerEndY = centerY + (int)(Math.Sin( pos + radPerDivision ) * radius*0.8f);
                    outerEndX = centerX + (int)(Math.Cos( pos + radPerDivision ) * radius);
                    outerEndY = centerY + (int)(Math.Sin( pos + radPerDivision ) * radius);

                    clr = MajorMarkerColor;
                }
                else
                {
                    outerStartX = centerX + (int)(Math.Cos( pos ) * radius);
                    outerStartY = centerY + (int)(Math.Sin( pos ) * radius);
                    innerStartX = centerX + (int)(Math.Cos( pos ) * radius*0.9f);
                    innerStartY = centerY + (int)(Math.Sin( pos ) * radius*0.9f);
                    innerEndX = centerX + (int)(Math.Cos( pos + radPerDivision ) * radius*0.9f);
                    innerEndY = centerY + (int)(Math.Sin( pos + radPerDivision ) * radius*0.9f);
                    outerEndX = centerX + (int)(Math.Cos( pos + radPerDivision ) * radius);
                    outerEndY = centerY + (int)(Math.Sin( pos + radPerDivision ) * radius);

                    clr = MinorMarkerColor;
                }

				// From HighSpeed upward, the high-speed colour replaces either colour but the mark
				// keeps its length. With the defaults 70 and 5, index 75 is long and high-speed
				// coloured, while index 72 is short and high-speed coloured.
				if ( i >= HighSpeed )
				{
					clr = HighSpeedMarkerColor;
				}
				
                _markerList[i][0].FillColor = clr;
                _markerList[i][0].PenColor = Color.Black;

                // The first point is repeated at the end to close the outline.
                _markerList[i][0].PointList = new Point[] {
                                                    new Point( outerStartX, outerStartY ),
                                                    new Point( innerStartX, innerStartY ),
                                                    new Point( innerEndX, innerEndY ),
                                                    new Point( outerEndX, outerEndY ),
                                                    new Point( outerStartX, outerStartY )};
                pos += markerSep;
            }
            

        }

		/// <summary>
		/// Draw the gauge to a graphics object
		/// </summary>
		/// <param name="target"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		private void RenderGauge( Graphics target, int width, int height )
        {
            // Pending property changes are rebuilt from the control's own Width and Height rather
            // than the width and height arguments. The flag is then cleared so later paints reuse
            // the cached marks.
            if ( GaugeMetricsChanged )
            {
                ResetGauge( this.Width, this.Height );
                GaugeMetricsChanged = false;
            }

            // compute sizes
            double radius = (double)Math.Min(width,height)/2;
            double cx = (double)(width)/2;
            double cy = (double)(height)/2;

            double radPerDivision = (3*Math.PI/2)/MaximumReading;
            
            double hDir = (Math.PI/4)*3;
            int majCount = 0;
            int i = 0;
            for ( double d = 0; d <= MaximumReading; d++ )
            {
                if ( majCount == 0 )
                {
                    majCount = MajorMarkInterval;
                }

                hDir += radPerDivision;
                majCount--;
            }
        }

		#region Overrides

		/// <summary>
		/// Rebuilds the gauge when the control is resized
		/// </summary>
		/// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize( e );
            // The old bitmap no longer matches the client size, so it is dropped for OnPaint to
            // recreate; both shape sets are rebuilt before the repaint is queued.
            DestroyBackBuffer();
            ResetGauge( this.Width, this.Height );
            ResetReadout();
            Invalidate();
        }

        /// <summary>
        /// OnPaint clears its back buffer to BackColor itself, and that bitmap covers the whole
        /// client area.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs e )
        {
            // do nothing
            // this prevents flicker
        }

        private void DestroyBackBuffer()
        {
            if ( _offBitmap != null )
            {
                _offBitmap.Dispose();
                _offBitmap = null;
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Painting needs _readoutIndicator to exist; ResetReadout creates it on the first
            // resize or Value assignment.
            if ( _offBitmap == null )
            {
                _offBitmap = new Bitmap( ClientSize.Width, ClientSize.Height );
            }

            Graphics offG = Graphics.FromImage( _offBitmap );

            offG.Clear( BackColor );
            RenderGauge( pe.Graphics, Width, Height );

            // One brush is reused and replaced only when the next polygon's fill colour differs,
            // so runs of same-coloured marks share a brush; it starts with the first needle
            // colour.
            SolidBrush brush = new SolidBrush( _readoutIndicator[0].FillColor );

            for ( int i = 0; i < _markerList.Length; i++ )
            {
                for ( int j = 0; j < _markerList[i].Length; j++ )
                {
                    if ( brush.Color != _markerList[i][j].FillColor )
                    {
                        brush.Dispose();
                        brush = new SolidBrush( _markerList[i][j].FillColor );
                    }

                    offG.FillPolygon( brush,
                                    _markerList[i][j].PointList );
                }
            }

			// render the needle
            for ( int i = 0; i < _readoutIndicator.Length; i++ )
            {
                if ( brush.Color != _readoutIndicator[i].FillColor )
                {
                    brush.Dispose();
                    brush = new SolidBrush( _readoutIndicator[i].FillColor );
                }

                offG.FillPolygon( brush, _readoutIndicator[i].PointList );
            }

            brush.Dispose();
            offG.Dispose();

            // The finished image is copied in one call, so the screen never shows a half-drawn
            // gauge.
            pe.Graphics.DrawImage( _offBitmap, 0, 0 );
        }
		#endregion

        /// <summary>
        /// Setting this to true forces ResetGauge at the next paint.
        /// </summary>
        public bool GaugeMetricsChanged
        {
            get { return _gaugeMetricsChanged; }
            set { _gaugeMetricsChanged = value; }
        }

        private Shape[][] MarkerList
        {
            get { return _markerList; }
            set { _markerList = value; }
        }

        public int MajorMarkInterval
        {
            get
            {
                return _majorMarkInterval;
            }
            set
            {
                _majorMarkInterval = value;
                SetAsModified();
            }
        }

        public double MaximumReading
        {
            get { return _maximumReading; }
            set
            {
                _maximumReading = value;
                // Invalidate only queues a repaint, so the flag set just after it still takes
                // effect at that paint.
                this.Invalidate();
                SetAsModified();
            }
        }

		public Color HighSpeedMarkerColor
        {
			get { return _highSpeedMarkerColor; }
			set
			{
				_highSpeedMarkerColor = value;
				SetAsModified();
			}
        }

        

        public Color MajorMarkerColor
        {
            get { return _majorMarkerColor; }
            set
            {
				// The LED digits take the major mark colour as their foreground.
				_ledReadout.SetColor( LedDigit.PaletteIndex.Foreground, value );
                _majorMarkerColor = value;
                SetAsModified();
            }
        }

        public Color MinorMarkerColor
        {
            get { return _minorMarkerColor; }
            set
            {
                _minorMarkerColor = value;
                SetAsModified();
            }
        }

        public Color NeedleColor
        {
            get { return _needleColor; }
            set
            {
                _needleColor = value;
                SetAsModified();
            }
        }

        public Color NormalTextColor
        {
            get { return _normalTextColor; }
            // Unlike the other colour setters, this one does not flag a rebuild.
            set { _normalTextColor = value; }
        }

        public int HighSpeed
        {
            get { return _highSpeed; }
            set
            {
                _highSpeed = value;
                SetAsModified();
            }
        }

		public double Radius { get; internal set; }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // A value above the scale stretches MaximumReading to match it: Value 120 on a 100
                // scale gives 121 marks, rebuilt at the next paint. The LED, needle and display
                // are then updated in that order.
                if (_value > MaximumReading) MaximumReading = _value;
				if (_ledReadout != null) _ledReadout.Value = Value;
                ResetReadout();
                this.Invalidate();
            }
        }

		public override Color BackColor
		{
			get { return base.BackColor; }
			set 
			{
				base.BackColor = value;
				// The LED background is kept equal to the control's background.
				_ledReadout.SetColor( LedDigit.PaletteIndex.Background, value );
			}
		}
    }
}
