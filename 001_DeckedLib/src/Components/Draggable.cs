/*
 * Component holding an entity's drag state and the UI type it belongs to.
 */
using Artemis.Interface;
using Decked.Lib.Enums;

namespace Decked.Lib.Components;
public class Draggable : IComponent {
    public string Moniker {
        get { return "Draggable"; }
    }

    public DragStates State { get; set; }
    public UiTypes UiType { get; set; }
}
