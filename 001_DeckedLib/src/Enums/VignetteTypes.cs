namespace Decked.Lib.Enums
{
    /// <summary>
    /// Vignette kinds. RoundStart is 1, and each later entry counts up from it.
    /// </summary>
    public enum VignetteTypes
    {
        RoundStart = 1, EnemyPhase, Win, Lose, BattleRewards, CardSelect, MultiCardSelect, VersusScreen, FadeToBlack, FadeFromBlack
    }
}
