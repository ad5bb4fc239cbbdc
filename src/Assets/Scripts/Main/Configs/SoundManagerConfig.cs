/*
 * Asset that gathers the sound manager's audio mixer, the main menu and map themes, and two
 * string-keyed clip dictionaries for level sounds and sound effects.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using RotaryHeart.Lib.SerializableDictionary;
using SerializeField = UnityEngine.SerializeField;

namespace game
{
    [CreateAssetMenu(fileName = "SoundManagerConfig", menuName = "SoundManager Config", order = 51)]
    public class SoundManagerConfig : ScriptableObject
    {
        [SerializeField] public AudioMixer AudioMixer;

        [SerializeField] public AudioClip MainMenuTheme;
        [SerializeField] public AudioClip MapTheme;

        [SerializeField] public SfxDictionary LevelsSounds;
        [SerializeField] public SfxDictionary SoundEffects;
    }

    /// <summary>
    /// A concrete non-generic subclass lets the RotaryHeart serializable dictionary be saved and
    /// edited in the Unity inspector.
    /// </summary>
    [Serializable]
    public class SfxDictionary : SerializableDictionaryBase<string, AudioClip>
    {
    }
}
