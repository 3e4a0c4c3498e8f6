/*
 * Maps integer ids to audio clips and plays them when matching instructions arrive.
 * AudioClipIDUtil turns serialized id and clip pairs into a lookup. AudioController builds one
 * lookup for sound effects and one for music when it is constructed. ProcessInstructions then
 * walks an instruction list in order and sends play requests to the sources held in AudioData. An
 * unknown id logs a warning instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    [System.Serializable]
    public class AudioClipID
    {
        public int id;
        public AudioClip audioClip;
    }

    public static class AudioClipIDUtil
    {
        /// <summary>
        /// Throws ArgumentException on the first repeated id, so a list with id 3 twice fails at
        /// construction rather than keeping only one clip.
        /// </summary>
        public static Dictionary<int, AudioClip> ToDictionary(IList<AudioClipID> audioClipIDs)
        {
            var dictionary = new Dictionary<int, AudioClip>(audioClipIDs.Count);
            foreach (var audioClipID in audioClipIDs)
            {
                if (dictionary.ContainsKey(audioClipID.id))
                {
                    throw new System.ArgumentException($"AudioClipID cannot be added - there is already a clip with that id. ID={audioClipID.id}, Clip={audioClipID.audioClip}");
                }
                dictionary[audioClipID.id] = audioClipID.audioClip;
            }
            return dictionary;
        }
    }

    public class AudioController
    {
        AudioData audioData;
        Dictionary<int, AudioClip> sfxLookup;
        Dictionary<int, AudioClip> musicLookup;

        public AudioController(AudioData audioData, AudioClipID[] soundEffectClipIds, AudioClipID[] musicClipIds)
        {
            this.audioData = audioData;
            this.sfxLookup = AudioClipIDUtil.ToDictionary(soundEffectClipIds);
            this.musicLookup = AudioClipIDUtil.ToDictionary(musicClipIds);
        }

        /// <summary>
        /// Instructions of any other type are skipped, so a whole mixed list can be passed in, and
        /// sounds start in list order.
        /// </summary>
        public void ProcessInstructions(List<Instruction> instructions)
        {
            foreach (var instruction in instructions)
            {
                switch (instruction)
                {
                    case PlaySoundEffectInstruction playSfxInstruction:
                        PlaySoundEffect(playSfxInstruction.soundEffectId);
                        break;
                    case PlayMusicInstruction playMusicInstruction:
                        PlayMusic(playMusicInstruction.musicId);
                        break;
                }
            }
        }

        void PlaySoundEffect(int soundEffectId)
        {
            if (sfxLookup.TryGetValue(soundEffectId, out AudioClip audioClip))
            {
                // PlayOneShot lets overlapping effects play on one source without replacing its
                // clip.
                audioData.sfxSource.PlayOneShot(audioClip);
            }
            else
            {
                Debug.LogWarning($"AudioController.PlaySoundEffect failed - not sfx found for soundEffectId '{soundEffectId}'");
            }
        }

        void PlayMusic(int musicId)
        {
            if (musicLookup.TryGetValue(musicId, out AudioClip audioClip))
            {
                // Restarts only when the clip differs or the source has stopped, so requesting the
                // current track every frame does not rewind it.
                if (audioData.musicSource.clip != audioClip || audioData.musicSource.isPlaying == false)
                {
                    audioData.musicSource.clip = audioClip;
                    audioData.musicSource.Play();
                }
            }
            else
            {
                Debug.LogWarning($"AudioController.PlayMusic failed - not music found for musicId '{musicId}'");
            }
        }
    }
}
