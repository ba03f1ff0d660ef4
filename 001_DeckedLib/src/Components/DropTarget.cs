/*
 * Component marking a drop target, with its type and a highlight flag that only this library can
 * set.
 */
using Artemis.Interface;
using Decked.Lib.Enums;

namespace Decked.Lib.Components;
public class DropTarget : IComponent {
    public string Moniker {
        get { return "DropTarget"; }
    }

    public bool Highlighted { get; internal set; }
    public DropTargetTypes DropTargetType { get; set; }
}
