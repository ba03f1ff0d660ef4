/*
 * Names every kind of character in alphabetical order with default values starting at 0. Adding a
 * name in the middle shifts the value of every later name.
 */
namespace Decked.Lib.Enums;

public enum Characters
{
    Alarmbot,
    BattleDrone,
    Blocker,
    Brawler,
    Brigand,
    Cannon,
    Cat,
    Clank,
    Copter,
    Cyborg,
    Dog,
    Drone,
    HammerBot,
    Heaver,
    Loader,
    Officer,
    Operator,
    Patroller,
    Pidgeon,
    Punk,
    Rat,
    Roller,
    Security,
    Sergeant,
    Shiba,
    ShockBot,
    Shooter,
    Smasher,
    SpaceCowboy,
    Specialist,
    SteamMan,
    StepCannon,
    Worker,
}
