/*
 * When a turn handler fires, numbered from 1. It can fire at fixed points of a round or battle, on
 * travel or quest events, or when a status, a stat gain, a card draw or a discard happens.
 */
namespace Decked.Lib.Enums
{
    public enum ActivationTypes
    {
        Immediate = 1,
        AtRoundEnd = 2,
        AtRoundStart = 3,
        OnAttacked = 4,
        OnConsumableUse = 5,
        AtBattleEnd = 6,
        OnBlocked = 7,
        OnDodged = 8,
        OnTravelToNewLocation = 9,
        OnTravelToKnownLocation = 10,
        OnQuestComplete = 11,
        OnQuestStarted = 12,
        OnBattleWin = 13,
        OnBattleLose = 14,
        OnStunned = 15,
        OnJuggled = 16,
        OnProne = 17,
        OnBleedingApplied = 18,
        OnBurningApplied = 19,
        OnHealthGained = 20,
        OnBlockGained = 21,
        OnDodgeGained = 22,
        OnSuperBarGained = 23,
        OnDrawCard = 24,
        OnDiscardCard = 25,
    }
}
