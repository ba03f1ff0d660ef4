/*
 * Battle ranks S, A, B, C, D in the order declared, valued 0 to 4.
 */
namespace Decked.Lib.Enums
{
    public enum BattleRankTypes
    {
        S, A, B, C, D,
    }
}
