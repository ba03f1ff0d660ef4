/*
 * Data-only component for a bar display: name, current and maximum values, colour, fade amount,
 * percent and classification, all set and read by other code.
 */
using Artemis.Interface;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components;
public class AnimatedBar : IComponent {
    public string Moniker {
        get {
            return "AnimatedBar";
        }
    }
    public string Name { get; set; }
    public int CurrentValue { get; set; }
    public int MaximumValue { get; set; }
    public Color CurrentBarColor { get; set; }
    public float FadeValue { get; set; }
    public double Percent { get; set; }
    public Classifications Classification { get; set; }
}
