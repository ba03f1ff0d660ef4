namespace Decked.Lib.Enums
{
    /// <summary>
    /// Which properties a tween animates: position, size, alpha, or a pair of these.
    /// </summary>
    public enum TweenTypes
    {
        Position,
        Size,
        PositionAndSize,
        PositionAndAlpha,
        Alpha,
    }
}
