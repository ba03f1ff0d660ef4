using System.Collections.Generic;
using Decked.Lib.Enums;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// A lasting effect on a fighter, from a trinket or a script; Completed marks it spent.
    /// </summary>
    public class Effect
    {
        public string Name { get; set; }
        public ActivationTypes ActivationType { get; set; }
        public EffectTypes EffectType { get; set; }
        public int Value { get; set; }
        public DurationTypes Duration { get; set; }
        public List<Tag> Tags { get; set; }
        public Modifiers Modifier { get; set; }
        public TargetTypes Target { get; set; }
        public bool Completed { get; set; }
    }
}
