/*
 * Tracks which named sounds are playing and at what volume, in a dictionary keyed by sound name.
 * Every play method goes through StartSound, which records the volume and logs the name, and every
 * stop removes the key. Effects play at volume 1, and PlayGameFx does nothing while the same name
 * is already recorded. Instance is set in Awake, so it is null before any manager wakes and then
 * points to the one woken last.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Plays the game's named sounds: effects and atmosphere loops. Keeps which of them play and at
    /// what volume.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager                  Instance { get; private set; }

        private readonly Dictionary<string, float>  _playingSounds = new Dictionary<string, float>();

        private void Awake()
        {
            Instance = this;
        }

        public bool IsPlaying(string soundName)
        {
            return _playingSounds.ContainsKey(soundName);
        }

        public float GetVolume(string soundName)
        {
            float volume;
            // Gives 0 both for a sound that is not playing and for one playing at volume 0; use
            // IsPlaying to tell them apart.
            return _playingSounds.TryGetValue(soundName, out volume) ? volume : 0f;
        }

        //------------------------------------------------------------------------------------------------------------------
        public void PlayGameFx(string soundName)
        {
            if (!IsPlaying(soundName))
            {
                StartSound(soundName, 1f);
            }
        }

        /// <summary>
        /// Starts the sound again even while it plays.
        /// </summary>
        public void PlayGameFxForced(string soundName)
        {
            StartSound(soundName, 1f);
        }

        public void StopGameFx(string soundName)
        {
            _playingSounds.Remove(soundName);
        }

        //------------------------------------------------------------------------------------------------------------------
        public void PlayAtmoshere(string soundName, float volume, float fadeTime)
        {
            StartSound(soundName, volume);
        }

        public void SetAtmoshereVolume(string soundName, float volume)
        {
            // Changes only a sound that is already playing; an unknown name is ignored and is not
            // started.
            if (IsPlaying(soundName))
            {
                _playingSounds[soundName] = volume;
            }
        }

        public void StopAtmoshere(string soundName)
        {
            _playingSounds.Remove(soundName);
        }

        public void PlayAtmosphereFx(string soundName)
        {
            StartSound(soundName, 1f);
        }

        private void StartSound(string soundName, float volume)
        {
            // Overwrites any entry, so replaying a name resets its volume: an atmosphere at 0.4
            // played again as an effect becomes 1.
            _playingSounds[soundName] = volume;
            Debug.Log("Sound: " + soundName);
        }
    }
}
