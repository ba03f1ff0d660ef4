/*
 * How far the choice of an item has got: not chosen, being chosen, or chosen.
 */
namespace Decked.Lib.Enums
{
    public enum ChooseStates
    {
        NotChosen,
        Choosing,
        Chosen,
    }
}
