/*
 * States a button can be in, from idle through hover, press and release, or disabled.
 */
namespace Decked.Lib.Enums
{
    public enum ButtonStates
    {
        NotHovered,
        Hovered,
        Pressed,
        JustReleased,
        Disabled,
    }
}
