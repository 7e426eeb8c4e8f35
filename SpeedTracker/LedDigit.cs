using System;
using System.Drawing;

namespace SpeedTracker
{
	/// <summary>
	/// Draws one seven-segment digit.
	/// </summary>
	public class LedDigit
	{
		public enum PaletteIndex
		{
			Foreground,
			Background
		}

		/// <summary>
		/// The lit segments of each digit 0 to 9, bit 0 for segment a (top) to bit 6 for g
		/// (middle), going clockwise from the top: b upper right, c lower right, d bottom, e lower
		/// left, f upper left.
		/// </summary>
		private static readonly int[] _segmentMasks = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };

		/// <summary>
		/// Fills the lit segments of the digit inside the bounds with the brush.
		/// </summary>
		public static void Draw( Graphics g, Brush brush, Rectangle bounds, int digit )
		{
			int t = Math.Max( 1, bounds.Width / 5 );
			int x = bounds.Left;
			int y = bounds.Top;
			int w = bounds.Width;
			int h = bounds.Height;
			int half = h / 2;

			Rectangle[] segments = new Rectangle[] {
				new Rectangle( x + t, y, w - 2*t, t ),
				new Rectangle( x + w - t, y + t, t, half - t - t/2 ),
				new Rectangle( x + w - t, y + half + t/2, t, half - t - t/2 ),
				new Rectangle( x + t, y + h - t, w - 2*t, t ),
				new Rectangle( x, y + half + t/2, t, half - t - t/2 ),
				new Rectangle( x, y + t, t, half - t - t/2 ),
				new Rectangle( x + t, y + half - t/2, w - 2*t, t ) };

			for ( int i = 0; i < segments.Length; i++ )
			{
				if ( (_segmentMasks[ digit ] & (1 << i)) != 0 )
					g.FillRectangle( brush, segments[ i ] );
			}
		}
	}
}
