/*
 * Integer counters for a run's statistics. All start at zero, and RunData creates a fresh instance
 * with each run object, so counts begin empty per run.
 */
namespace Decked.Lib.GameObjects
{
    public class Statistics
    {
        public int ConsumablesUsed { get; set; }
        public int HealthHealed { get; set; }
        public int HealthLost { get; set; }
        public int BlockAccrued { get; set; }
        public int DodgeAccrued { get; set; }
        public int DamageDealt { get; set; }
        public int CardsUnlocked { get; set; }
        public int ArtifactsUnlocked { get; set; }
        public int FightersDefeated { get; set; }
        public int Battles { get; set; }
        public int CardsPlayed { get; set; }
        public int DodgeLost { get; set; }
        public int BlockLost { get; set; }
        public int TotalStationsVisited { get; set; }
    }
}
