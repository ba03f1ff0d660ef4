/*
 * Which set of cards a card list screen shows.
 */
namespace Decked.Lib.Enums
{
    public enum CardListTypes
    {
        Graveyard,
        Full,
        All,
    }
}
