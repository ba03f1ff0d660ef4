/*
 * Artemis component holding text for a scrolling window, a pause-on-input flag, and pause start
 * and end values, with the end defaulting to 0.05.
 */
using Artemis.Interface;

namespace Decked.Lib.Components
{
    public class ScrollingTextWindow : IComponent
    {
        public string Moniker => "ScrollingTextWindow";
        public string Text { get; set; }
        public bool PauseOnInput { get; set; } = false;
        public float PauseStart { get; set; }
        public float PauseEnd { get; set; } = 0.05f;
    }
}
