/*
 * Scene component that exposes SoundManager through static methods working on string IDs set in
 * the inspector. Awake stores the component in the static Instance, and every lookup reads
 * Instance's Mixers, Snapshots or AudioClips lists, so a component must have woken before any
 * static call. Play resolves an optional mixer group and a clip from a category, then plays at a
 * given transform or at this component's position. The other methods forward to SoundManager.
 * Update copies the global mute flags into the public fields each frame.
 */
using AlreNor.Services.GameTools.Sound.models;
using AlreNor.Services.UI.UltimateConsole;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

namespace AlreNor.Services.GameTools.Sound
{

    public class SoundManagerComponent : MonoBehaviour
    {
        /// <summary>
        /// Display mirrors: Update overwrites them every frame from SoundManager, and changing them
        /// does not mute anything.
        /// </summary>
        [Header("Muting setting")]
        public bool MusicIsMuted = SoundManager.IsMusicMuted;
        public bool FXIsMuted = SoundManager.IsFXMuted;

        [Header("Audio Mixer Groups")]
        [FormerlySerializedAs("mixers")]
        public List<IdentifiedMixer> Mixers = new List<IdentifiedMixer>();
        [Header("Audio Mixer Snapshots")]
        [FormerlySerializedAs("snapshots")]
        public List<IdentifiedSnapshot> Snapshots;

        [Header("Audio Clips")]
        public List<AudioClipsCategory> AudioClips = new List<AudioClipsCategory>();

        /// <summary>
        /// Set in Awake; a component that wakes later replaces it.
        /// </summary>
        public static SoundManagerComponent Instance;
        public static string INVALID_AUDIO_MIXER_ID_ERROR = "INVALID AUDIO MIXER ID";
        public static string INVALID_AUDIO_SNAPSHOT_ID_ERROR = "INVALID AUDIO SNAPSHOT ID";
        private static string INVALID_AUDIO_CLIP_KEY_ERROR = "INVALID AUDIO CLIP KEY";
        private static string INVALID_AUDIO_CLIP_ID_ERROR = "INVALID AUDIO CLIP ID";

        private void Awake()
        {
            Instance = GetComponent<SoundManagerComponent>();
        }

        private void Update()
        {
            MusicIsMuted = SoundManager.IsMusicMuted;
            FXIsMuted = SoundManager.IsFXMuted;
        }

        /// <summary>
        /// A given but unknown mixer ID logs a warning and returns null without playing, while a
        /// null mixer ID plays with no mixer group. An unknown category also returns null. A known
        /// multi-clip category with an unknown clip ID throws from GetIdentifiedClip. No end
        /// callback is passed.
        /// </summary>
        public static AlreNorAudioSource Play(string audioClipCategory, string audioClipID = null, Transform position = null, string audioMixerGroupID = null)
        {
            AudioMixerGroup audioMixerGroup = null;
            if (audioMixerGroupID != null)
            {
                audioMixerGroup = GetIdentifiedMixer(audioMixerGroupID)?.Mixer;
                if (audioMixerGroup == null)
                {
                    ShellLog.LogWarning(INVALID_AUDIO_MIXER_ID_ERROR);
                    return null;
                }
            }

            IdentifiedAudioClip audioClip = GetIdentifiedClip(audioClipCategory, audioClipID);
            if (audioClip == null)
            {
                ShellLog.LogWarning(INVALID_AUDIO_CLIP_KEY_ERROR);
                return null;
            }


            // The position is read from the transform once and the sound object is not parented,
            // so it does not follow the transform.
            return SoundManager.Play(position != null ? position.position : Instance.transform.position, audioClip, audioMixerGroup);
        }

        public static void Stop(AlreNorAudioSource alreNorAudioSource)
        {
            SoundManager.Stop(alreNorAudioSource);
        }

        public static void Stop(Func<AlreNorAudioSource, bool> filter)
        {
            SoundManager.Stop(filter);
        }

        public static AlreNorAudioSource Pause(AlreNorAudioSource alreNorAudioSource)
        {
            return SoundManager.Pause(alreNorAudioSource);
        }

        public static AlreNorAudioSource Resume(AlreNorAudioSource playedSound)
        {
            return SoundManager.Resume(playedSound);
        }

        public static void MuteAll()
        {
            SoundManager.MuteAll();
        }

        public static void MuteMusic()
        {
            SoundManager.MuteMusic();
        }

        public static void MuteFX()
        {
            SoundManager.MuteFX();
        }

        public static void UnMuteAll()
        {
            SoundManager.UnMuteAll();
        }

        public static void UnMuteMusic()
        {
            SoundManager.UnMuteMusic();
        }

        public static void UnMuteFX()
        {
            SoundManager.UnMuteFX();
        }

        /// <summary>
        /// An unknown ID gives a null snapshot, which SoundManager.ChangeSnapshot then
        /// dereferences.
        /// </summary>
        public static IdentifiedSnapshot ChangeSnapshot(string ID, int timeDelay = 0)
        {
            return SoundManager.ChangeSnapshot(GetIdentifiedSnapshot(ID), timeDelay);
        }

        /// <summary>
        /// An unknown category gives a null clip, which SoundManager.ChangeAudioOn dereferences
        /// when it reads the clip's type.
        /// </summary>
        public static AlreNorAudioSource ChangeAudioOn(AlreNorAudioSource audioSource, string newAudioCatégory, string newAudioId = null)
        {
            IdentifiedAudioClip newClip = GetIdentifiedClip(newAudioCatégory, newAudioId);
            return SoundManager.ChangeAudioOn(audioSource, newClip);
        }

        /// <summary>
        /// Returns the first mixer with a matching ID, or null.
        /// </summary>
        public static IdentifiedMixer GetIdentifiedMixer(string ID)
        {
            foreach (IdentifiedMixer mixer in Instance.Mixers)
            {
                if (mixer.ID == ID)
                {
                    return mixer;
                }
            }

            return null;
        }

        public static IdentifiedSnapshot GetIdentifiedSnapshot(string ID)
        {
            foreach (IdentifiedSnapshot snapshot in Instance.Snapshots)
            {
                if (snapshot.ID == ID)
                {
                    return snapshot;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown category. With two or more clips, a null ID picks one at
        /// random; Next's upper bound is exclusive, so three clips give index 0, 1 or 2. A non-null
        /// ID must match a clip, or an exception is thrown. With exactly one clip, that clip is
        /// returned whatever the ID, and an empty list fails on index 0. A new Random is created on
        /// each call.
        /// </summary>
        public static IdentifiedAudioClip GetIdentifiedClip(string key, string ID = null)
        {
            System.Random r = new System.Random();
            foreach (AudioClipsCategory audioClipsCategory in Instance.AudioClips)
            {
                if (audioClipsCategory.ID == key)
                {
                    if (audioClipsCategory.AudioClips.Count > 1 && ID == null)
                    {
                        return audioClipsCategory.AudioClips[r.Next(0, audioClipsCategory.AudioClips.Count)];
                    }

                    if (audioClipsCategory.AudioClips.Count > 1 && ID != null)
                    {
                        foreach (IdentifiedAudioClip identifiedAudioClip in audioClipsCategory.AudioClips)
                        {
                            if (identifiedAudioClip.ID == ID)
                            {
                                return identifiedAudioClip;
                            }
                        }

                        throw new Exception(INVALID_AUDIO_CLIP_ID_ERROR);
                    }

                    return audioClipsCategory.AudioClips[0];
                }
            }

            return null;
        }
    }
}
