/*
 * Map tile kinds, as stored in Tile.TileType.
 */
namespace Decked.Lib.Enums
{
    public enum TileTypes
    {
        Water,
        Walkable,
        Land,
        ShopSpawn,
    }
}
