/*
 * Subway line colours numbered from 1; SubwayLine turns each one into a draw Color.
 */
namespace Decked.Lib.Enums
{
    public enum SubwayLineColors
    {
        Red = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        Orange = 5,
        Brown = 6,
        Black = 7,
    }
}
