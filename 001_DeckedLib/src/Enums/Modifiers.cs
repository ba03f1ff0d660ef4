/*
 * Operators numbered from 1: the arithmetic changes plus, minus, multiply, divide and percent,
 * then comparisons.
 */
namespace Decked.Lib.Enums
{
    public enum Modifiers
    {
        Plus = 1,
        Minus = 2,
        Multiplied = 3,
        Divided = 4,
        Percent = 5,
        Equals = 6,
        LessThan = 7,
        GreaterThan = 8,
        GreaterThanOrEqual = 9,
        LessThanOrEqual = 10,
        NotEquals = 11,
    }
}
