/*
 * The named key items a player can hold.
 */
namespace Decked.Lib.Enums;

public enum KeyItemTypes
{
    KeyCard,
    Letter,
    Medallion,
    BeaverPelts
}
