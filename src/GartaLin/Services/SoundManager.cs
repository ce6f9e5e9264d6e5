using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// Plays sounds by key through one kept audio source; Toggle(false) mutes it.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance;

        private AudioSource source;
        private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        public static SoundManager GetInstance()
        {
            if (instance == null)
            {
                var go = new GameObject("sound-manager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManager>();
                instance.source = go.AddComponent<AudioSource>();
            }
            return instance;
        }

        /// <summary>
        /// The clips are art that is not shipped: each key gets a blank clip of that name.
        /// </summary>
        private AudioClip GetClip(string key)
        {
            AudioClip clip;
            if (!clips.TryGetValue(key, out clip))
            {
                clip = new AudioClip { name = key };
                clips[key] = clip;
            }
            return clip;
        }

        public void PlaySound(string key)
        {
            source.PlayOneShot(GetClip(key));
        }

        public void PlaySound(Vector3 position, string key)
        {
            if (!source.mute)
            {
                AudioSource.PlayClipAtPoint(GetClip(key), position);
            }
        }

        public void Toggle(bool flag)
        {
            source.mute = !flag;
        }
    }
}
