// Stand-in for Artemis: written from Decked's calls only; see README.md.
namespace Artemis.Interface;

/// <summary>Marks a class as a component that entities can hold.</summary>
public interface IComponent
{
}
