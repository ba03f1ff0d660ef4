/*
 * Maps a subway line colour value to the XNA colour used to draw it; any value without its own
 * case gives white.
 */
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Misc
{
	public static class ColorHelper
	{
		public static Color GetColorBySubwayLineColor( SubwayLineColors subwayLineColor )
		{
			switch ( subwayLineColor )
			{
				default:
					return Color.White;

				case SubwayLineColors.Red:
					return Color.Red;

				case SubwayLineColors.Green:
					return Color.Green;

				// Blue is built from explicit RGBA components: full blue, full alpha.
				case SubwayLineColors.Blue:
					return new Color( 0, 0, 255, 255 );

				case SubwayLineColors.Purple:
					return Color.Purple;

				case SubwayLineColors.Orange:
					return Color.DarkOrange;

				case SubwayLineColors.Brown:
					return Color.YellowGreen;

				case SubwayLineColors.Black:
					return Color.DarkGray;
			}
		}
	}
}
