/*
 * Stages of dragging an item, ending in a drop or a return to its parent.
 */
namespace Decked.Lib.Enums
{
    public enum DragStates
    {
        NotBeingDragged,
        Dragging,
        Dropped,
        ReturningToParent,
    }
}
