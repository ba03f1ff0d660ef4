/*
 * How long an effect lasts, from a single time up to the whole run.
 */
namespace Decked.Lib.Enums
{
    public enum DurationTypes
    {
        OneTime = 1,
        CurrentRound = 2,
        EntireBattle = 3,
        EntireRun = 4,
        SwitchStance = 5,
    }
}
