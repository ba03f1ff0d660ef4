/*
 * Deck categories numbered from 1, grouped by fighter style or role.
 */
namespace Decked.Lib.Enums
{
    public enum DeckTypes
    {
        Any = 1,
        Brawler = 2,
        Grappler = 3,
        Thug = 4,
        Boss = 5,
        Sensei = 6,
    }
}
