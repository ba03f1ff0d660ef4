/*
 * Loads audio through the content manager on first request and caches it by asset name. Songs and
 * sound effects sit in separate caches, so a name requested both ways is loaded twice. Only one
 * looping music instance is tracked at a time.
 */
using System.Collections.Generic;
using Decked.Lib.Misc;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Decked.Lib.Core;

public class SoundManager : ISoundManager
{
    private readonly ContentManager _content;
    private readonly Dictionary<string, SoundEffect> _songs;
    private readonly Dictionary<string, SoundEffect> _soundEffect;

    private SoundEffectInstance _musicInstance;


    public SoundManager(ContentManager content)
    {
        _content = content;
        _songs = new Dictionary<string, SoundEffect>();
        _soundEffect = new Dictionary<string, SoundEffect>();
    }

    public SoundEffect GetSong(string name)
    {
        if (!_songs.ContainsKey(name)) _songs.Add(name, _content.Load<SoundEffect>(name));

        return _songs[name];
    }

    public SoundEffect GetSound(string name)
    {
        if (!_soundEffect.ContainsKey(name)) _soundEffect.Add(name, _content.Load<SoundEffect>(name));

        return _soundEffect[name];
    }

    public void DoRandomVoice()
    {
        GetSound("music/Kyle_Ave").Play();
    }

    /// <summary>
    /// Each call fires the cached effect on its own, so overlapping calls play together.
    /// </summary>
    public void PlaySound(string name)
    {
        GetSound(name).Play();
    }

    /// <summary>
    /// The previous instance is not stopped here and its reference is replaced, so StopMusic should
    /// come before switching tracks.
    /// </summary>
    public void PlayMusic(string name)
    {
        _musicInstance = GetSong(name).CreateInstance();
        // The saved volume is on a 0-100 scale, so it is divided by 100; a value outside that
        // range plays at full volume.
        _musicInstance.Volume = Singleton<GameManager>.Get().PlayerData.PreferenceData?.BackgroundMusicVolume is > 100 or < 0f ? 1f : (Singleton<GameManager>.Get().PlayerData.PreferenceData?.BackgroundMusicVolume ?? 100f) / 100f;
        
        _musicInstance.IsLooped = true;
        _musicInstance.Play();
    }

    /// <summary>
    /// Leaves a paused or already stopped instance as it is.
    /// </summary>
    public void StopMusic()
    {
        if (_musicInstance != null && _musicInstance.State == SoundState.Playing) _musicInstance.Stop();
    }
}
