/*
 * Data-only component describing a button's colour, type, state, text, image, UI type and the
 * callback to run.
 */
using Artemis.Interface;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System;

namespace Decked.Lib.Components;

public class Button : IComponent {
    public string Moniker {
        get { return "Button"; }
    }

    public Color Color { get; set; }
    public ButtonTypes ButtonType { get; set; }
    public ButtonStates ButtonState { get; set; }
    public string ButtonText { get; set; }
    public string ButtonImage { get; set; }
    /// <summary>
    /// Json.NET serialization skips the callback, so a deserialized button has no action until one
    /// is assigned again.
    /// </summary>
    [JsonIgnore]
    public Action ButtonAction { get; set; }
    public UiTypes UiType { get; set; }
}
