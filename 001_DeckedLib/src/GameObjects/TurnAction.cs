/*
 * Describes one card use in a turn: the acting fighter, the card and its activation type. The
 * enemy and ally sets start empty so they can be filled directly, and Completed can only be set
 * inside the assembly.
 */
using Decked.Lib.Components;
using Decked.Lib.Enums;
using System.Collections.Generic;

namespace Decked.Lib.GameObjects
{
    public class TurnAction
    {
        public TurnAction()
        {
            Allies = new HashSet<Fighter>();
            Enemies = new HashSet<Fighter>();
        }

        public Fighter Self { get; set; }
        public HashSet<Fighter> Enemies { get; set; }
        public HashSet<Fighter> Allies { get; set; }
        public CardDetail CardDetail { get; set; }
        public ActivationTypes ActivationType { get; set; }
        public bool Completed { get; internal set; }
    }
}
