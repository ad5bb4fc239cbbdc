using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    // Music and sound effects of the game, fed by the SoundManagerConfig: the menu and map themes, the levels' music
    // by name and the effects by name or clip, with the player's volumes.
    public class CSoundManager : MonoBehaviour
    {
        /// <summary>
        /// StartMusicClip takes this name to pick a random level track instead of looking one up.
        /// </summary>
        private const string RandomClipName = "random";

        [SerializeField] public SoundManagerConfig Config;

        private AudioSource _musicSource;
        private AudioSource _sfxSource;
        /// <summary>
        /// Every source made by AttachSfxAudioSource, so that SetSoundVolume reaches them all. An
        /// entry reads as null once its object is destroyed, and is pruned then.
        /// </summary>
        private readonly List<AudioSource> _sfxSources = new List<AudioSource>();
        /// <summary>
        /// Kept apart from the sources so that a source attached later starts at the current sound
        /// volume.
        /// </summary>
        private float _soundVolume = 1f;

        public float MusicVolume => _musicSource.volume;
        public float SoundVolume => _soundVolume;
        public AudioClip CurrentMusic => _musicSource.clip;

        private void Awake()
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.loop = true;
            _musicSource.playOnAwake = false;
            // The manager's own effects source goes through AttachSfxAudioSource so that it too
            // follows the sound volume.
            _sfxSource = AttachSfxAudioSource(gameObject);
            // Removed again in OnDestroy, so a destroyed manager is not called on later scene
            // loads.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void Start()
        {
            // Start runs after every Awake of the scene, and GameController sets Instance and its
            // profile manager in its Awake.
            GameController.Instance.GetProfileManager().OnUserProfileChanged.AddListener(ApplyProfileVolumes);
            ApplyProfileVolumes();
        }

        // the volumes of the profile that is current
        private void ApplyProfileVolumes()
        {
            var profile = GameController.Instance.Profile;
            SetMusicVolume(profile.MusicVolume);
            SetSoundVolume(profile.SoundVolume);
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            GameController.Instance.GetProfileManager().OnUserProfileChanged.RemoveListener(ApplyProfileVolumes);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Without a config no theme is played on a scene load.
            if (Config == null)
                return;
            // The menu matches by its whole name and maps by prefix, so every scene named
            // "MapScene..." gets the map theme. Any other scene keeps the music already playing.
            if (scene.name == "MainMenuScene")
                StartMusic(Config.MainMenuTheme);
            else if (scene.name.StartsWith("MapScene"))
                StartMusic(Config.MapTheme);
        }

        private void StartMusic(AudioClip clip)
        {
            // Asking again for the track already playing does not restart it, and a null clip
            // leaves the current music alone.
            if (clip == null || (_musicSource.clip == clip && _musicSource.isPlaying))
                return;
            _musicSource.clip = clip;
            _musicSource.Play();
        }

        // "random" picks one of the levels' tracks
        public void StartMusicClip(string clipName)
        {
            var tracks = Config.LevelsSounds;
            // The int Random.Range excludes its max, so the index is 0..Count-1. With no tracks,
            // "random" falls through to a lookup by that name.
            if (clipName == RandomClipName && tracks.Count > 0)
                StartMusic(tracks.Values.ElementAt(Random.Range(0, tracks.Count)));
            else if (tracks.ContainsKey(clipName))
                StartMusic(tracks[clipName]);
            else
                Debug.LogWarning("No music named '" + clipName + "'");
        }

        public void PauseMusic()
        {
            _musicSource.Pause();
        }

        public void UnPauseMusic()
        {
            _musicSource.UnPause();
        }

        public void PlayOneShotSound(AudioClip clip)
        {
            if (clip != null)
                _sfxSource.PlayOneShot(clip);
        }

        public void PlayOneShotSound(string soundName)
        {
            // An unknown name, or no config at all, only logs a warning and plays nothing.
            if (Config != null && Config.SoundEffects.ContainsKey(soundName))
                PlayOneShotSound(Config.SoundEffects[soundName]);
            else
                Debug.LogWarning("No sound named '" + soundName + "'");
        }

        // a source for an object's own effects, that follows the sound volume
        public AudioSource AttachSfxAudioSource(GameObject target)
        {
            var source = target.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.volume = _soundVolume;
            _sfxSources.Add(source);
            return source;
        }

        public void StartSound(MonoBehaviour owner, AudioSource source, AudioClip clip, float delay = 0)
        {
            // The coroutine runs on the owner, so it stops with the owner, not with this manager.
            owner.StartCoroutine(PlayAfterDelay(source, clip, delay));
        }

        private IEnumerator PlayAfterDelay(AudioSource source, AudioClip clip, float delay)
        {
            // With no delay the clip starts in the same frame as StartSound.
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            source.clip = clip;
            source.Play();
        }

        // pausing the game pauses every sound
        public void SetAllSoundPause(bool pause)
        {
            // This pauses every AudioSource, the music included.
            AudioListener.pause = pause;
        }

        public void SetMusicVolume(float volume)
        {
            _musicSource.volume = volume;
        }

        public void SetSoundVolume(float volume)
        {
            _soundVolume = volume;
            // Unity's == null is also true for destroyed components, so sources of destroyed
            // objects are dropped before the loop touches them.
            _sfxSources.RemoveAll(s => s == null);
            _sfxSources.ForEach(s => s.volume = volume);
        }
    }
}
