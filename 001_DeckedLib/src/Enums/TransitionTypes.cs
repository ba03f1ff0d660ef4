/*
 * Screen transition kinds: battle to title, and game over.
 */
namespace Decked.Lib.Enums
{
    public enum TransitionTypes
    {
        BattleToTitle,
        GameOver,
    }
}
