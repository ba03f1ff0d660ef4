/*
 * Holds the saved audio volumes, on a 0–100 scale, and two gameplay toggles.
 */
namespace Decked.Lib.Core
{
    public class PreferenceData
    {
        public float BackgroundMusicVolume { get; set; }

        public float SoundVolume { get; set; }

        public bool IzumiMode { get; set; }
        public bool FastBattleMode { get; set; }
    }
}
