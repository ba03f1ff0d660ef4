// Stand-in for Artemis: written from Decked's calls only; see README.md.
namespace Artemis.Manager;

/// <summary>Which world call runs a system: EntityWorld.Update or EntityWorld.Draw.</summary>
public enum GameLoopType
{
    Update,
    Draw
}
