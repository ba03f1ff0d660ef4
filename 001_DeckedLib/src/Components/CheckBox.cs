/*
 * Data-only component for a check box: checked state, colour, UI type and the action to invoke.
 */
using Artemis.Interface;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;
using System;

namespace Decked.Lib.Components;
public class CheckBox : IComponent {
    public string Moniker {
        get {
            return "CheckBox";
        }
    }

    public bool Checked { get; set; }
    public Color Color { get; set; }
    public Action Action { get; set; }
    public UiTypes UiType { get; set; }
}
