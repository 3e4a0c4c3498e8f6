// Stand-in for the Unity engine's audio: there is no sound device, so an AudioSource notes what
// it was asked to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Every clip started on this source, in order.
        /// </summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            this.isPlaying = this.clip != null;
            this.played.Add(this.clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            this.played.Add(clip);
        }
    }
}
