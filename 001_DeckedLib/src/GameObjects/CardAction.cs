using Decked.Lib.Enums;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// One effect line of a card. Attack values are stored positive; the handlers negate them.
    /// </summary>
    public class CardAction
    {
        public ActivationTypes ActivationType { get; set; }
        public EffectTypes CardEffectType { get; set; }
        public TargetTypes Target { get; set; }
        public int Value { get; set; }
    }
}
