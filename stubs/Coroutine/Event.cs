// Stand-in for Coroutine: written from Decked's calls only; see README.md.
namespace Coroutine;

/// <summary>Base class for the project's events; the project raises and awaits none.</summary>
public class Event
{
}
