/*
 * Eight compass directions numbered from 1, with the four diagonals after the four straight ones.
 */
namespace Decked.Lib.Components
{
    public enum Direction
    {
        North = 1,
        South = 2,
        West = 3,
        East = 4,

        NorthWest = 5,
        SouthWest = 6,
        NorthEast = 7,
        SouthEast = 8,
    }
}
