/*
 * What a dragged item can be dropped on.
 */
namespace Decked.Lib.Enums
{
    public enum DropTargetTypes
    {
        Player,
        Ally,
        Enemy,
    }
}
