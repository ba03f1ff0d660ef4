/*
 * Plain data for one map tile: name, tile type, colour, subway name and a flag for finished
 * generation.
 */
using Microsoft.Xna.Framework;
using Decked.Lib.Enums;

namespace Decked.Lib.Components
{
    public class Tile
    {
        public string Name { get; set; }
        public TileTypes TileType { get; set; }
        public Color Color { get; set; }
        public string SubwayName { get; set; }
        public bool HasFinishedGeneration { get; set; }
    }
}
