/*
 * Marker component with no data beyond its fixed moniker.
 */
using Artemis.Interface;

namespace Decked.Lib.Components;
public class ActiveCard : IComponent {
    public string Moniker {
        get {
            return "ActiveCard";
        }
    }
}
