/*
 * Plays music and sound effects by name; songs and sounds are both returned as SoundEffect values.
 */
using Microsoft.Xna.Framework.Audio;

namespace Decked.Lib.Core
{
    public interface ISoundManager
    {
        void DoRandomVoice();
        SoundEffect GetSong(string name);
        SoundEffect GetSound(string name);
        void PlayMusic(string name);
        void PlaySound(string name);
        void StopMusic();
    }
}
