/*
 * Component carrying only a Delay value alongside its fixed moniker.
 */
using Artemis.Interface;

namespace Decked.Lib.Components;
public class Expired : IComponent {
    public string Moniker {
        get {
            return "Expired";
        }
    }
    public float Delay { get; set; }
}
