using Decked.Lib.Core;

namespace Decked.Lib.GameObjects;

/// <summary>
/// Represents a consumable that is added to a player's inventory.
/// </summary>
public class CharacterConsumable
{
    /// <summary>
    /// Marks a consumable held from the start rather than gained during play.
    /// </summary>
    public bool IsStartingConsumable { get; set; }

    /// <summary>
    /// The consumable.
    /// </summary>
    [AllowLuaAccess]
    public Consumable Consumable { get; set; }
}
