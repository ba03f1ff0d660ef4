/*
 * Kinds of player data point, from credits and cards to visited stations and key items.
 */
namespace Decked.Lib.Enums
{
    public enum DataPointTypes
    {
        PlayerCredits,
        PlayerLevel,
        PlayerCards,
        PlayerTrinkets,
        PlayerVisitedStations,
        PlayerDefeatedEnemies,
        PlayerCurrentTime,
        PlayerKeyItems,
        Consumables,
    }
}
