namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// An item a fighter can carry; the game data defines none yet.
    /// </summary>
    public class Consumable
    {
    }
}
