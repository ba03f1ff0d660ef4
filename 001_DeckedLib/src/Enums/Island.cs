/*
 * Island sides on the map: left, right or center.
 */
namespace Decked.Lib.Enums
{
    public enum Island
    {
        Left,
        Right,
        Center,
    }
}
