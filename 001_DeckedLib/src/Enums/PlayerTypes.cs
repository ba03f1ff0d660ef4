/*
 * The three kinds of player character.
 */
namespace Decked.Lib.Enums;

public enum PlayerTypes
{
    Brawler,
    Cyborg,
    Punk
}
