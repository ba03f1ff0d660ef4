using Decked.Lib.Core;

namespace Decked.Lib.GameObjects;

/// <summary>
/// An effect that is applied the minute a consumable is placed in a players' inventory.
/// </summary>
public class ConsumableEffect
{
    /// <summary>
    /// The effect.
    /// </summary>
    [AllowLuaAccess]
    public Effect Effect { get; set; }
}
