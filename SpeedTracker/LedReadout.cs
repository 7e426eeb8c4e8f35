using System;
using System.Drawing;
using System.Windows.Forms;

namespace SpeedTracker
{
	/// <summary>
	/// Shows Value as DigitCount seven-segment digits, right-aligned, in the foreground colour on
	/// the background colour.
	/// </summary>
	public class LedReadout : Control
	{
		private int _digitCount = 1;
		private int _value = 0;
		private Color[] _palette = new Color[] { Color.Blue, Color.Black };

		public int DigitCount
		{
			get { return _digitCount; }
			set
			{
				_digitCount = value;
				Invalidate();
			}
		}

		public int Value
		{
			get { return _value; }
			set
			{
				_value = value;
				Invalidate();
			}
		}

		public void SetColor( LedDigit.PaletteIndex index, Color color )
		{
			_palette[ (int)index ] = color;
			Invalidate();
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
			// OnPaint fills the whole control
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			e.Graphics.Clear( _palette[ (int)LedDigit.PaletteIndex.Background ] );

			int cellWidth = Width / _digitCount;
			int gap = cellWidth / 5;
			int remaining = _value;

			using ( SolidBrush brush = new SolidBrush( _palette[ (int)LedDigit.PaletteIndex.Foreground ] ) )
			{
				// Digits are drawn from the rightmost cell leftwards; leading zeros stay dark.
				for ( int cell = _digitCount - 1; cell >= 0; cell-- )
				{
					Rectangle bounds = new Rectangle( cell * cellWidth + gap / 2, gap, cellWidth - gap, Height - 2 * gap );
					LedDigit.Draw( e.Graphics, brush, bounds, remaining % 10 );

					remaining /= 10;
					if ( remaining == 0 )
						break;
				}
			}
		}
	}
}
