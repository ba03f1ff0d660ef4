/*
 * Marker component with no data beyond its fixed moniker.
 */
using Artemis.Interface;

namespace Decked.Lib.Components;
public class DragParent : IComponent {
    public string Moniker {
        get {
            return "DragParent";
        }
    }
}
