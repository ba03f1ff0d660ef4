/*
 * Tags for what a UI element shows, such as a player stat, a volume, or plain text.
 */
namespace Decked.Lib.Enums;

public enum Classifications
{
    None,
    Background,
    SoundVolume,
    MusicVolume,
    Version,
    Credits,
    CreditAmount,
    PlayerStamina,
    PlayerSuper,
    PlayerHealth,
    PlayerDodge,
    PlayerBlock,
    CurrentStation,
    Texture,
    Text,
}
