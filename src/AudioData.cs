/*
 * Holds the two sources AudioController plays sound effects and music on.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public class AudioData : MonoBehaviour
    {
        public AudioSource sfxSource;
        public AudioSource musicSource;
    }
}
