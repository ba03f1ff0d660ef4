namespace Decked.Lib.Enums
{
    /// <summary>
    /// UI depth level: background, foreground or both.
    /// </summary>
    public enum UiLevelTypes
    {
        Background,
        Foreground,
        Both,
    }
}
