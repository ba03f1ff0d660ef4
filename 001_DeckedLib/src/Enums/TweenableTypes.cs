namespace Decked.Lib.Enums
{
    /// <summary>
    /// Kinds of tweened object: damage numbers and fade to black.
    /// </summary>
    public enum TweenableTypes
    {
        DamageNumbers,
        FadeToBlack,
    }
}
