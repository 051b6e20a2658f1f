/*
 * Pairs an AudioMixerSnapshot with a string ID; SoundManagerComponent finds it by ID and
 * SoundManager transitions to it.
 */
using System;
using UnityEngine.Audio;

namespace AlreNor.Services.GameTools.Sound.models
{
    [Serializable]
    public class IdentifiedSnapshot
    {
        public string ID;

        public AudioMixerSnapshot Snapshot;

        public IdentifiedSnapshot(AudioMixerSnapshot snapshot, string id)
        {
            Snapshot = snapshot;
            ID = id;
        }
    }
}
