/*
 * Hand categories numbered from 1: permanent, temporary or consumable.
 */
namespace Decked.Lib.Enums;

public enum HandTypes
{
    Permanant = 1,
    Temporary = 2,
    Consumable = 3,
}
