/*
 * Groups the stations of one subway line, and works out the draw Color from SubwayLineColor
 * through ColorHelper each time it is read.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Decked.Lib.Enums;
using Decked.Lib.Misc;

namespace Decked.Lib.Components
{
    public class SubwayLine
    {
        public List<Station> Stations { get; set; }
        public SubwayLineColors SubwayLineColor { get; set; }
        public Color Color => ColorHelper.GetColorBySubwayLineColor(SubwayLineColor);
        public int Size = 8;
        public bool Invisible { get; set; }

        public SubwayLine()
        {
            Stations = new List<Station>();
        }
    }
}
