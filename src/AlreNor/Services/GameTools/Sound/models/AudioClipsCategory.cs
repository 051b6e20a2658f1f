/*
 * Named group of IdentifiedAudioClip entries; SoundManagerComponent finds a category by ID and
 * picks a clip from it.
 */
using System;
using System.Collections.Generic;

namespace AlreNor.Services.GameTools.Sound.models
{
    [Serializable]
    public class AudioClipsCategory
    {
        public string ID;
        public List<IdentifiedAudioClip> AudioClips;

        public AudioClipsCategory(List<IdentifiedAudioClip> audioClips, string id)
        {
            AudioClips = audioClips;
            ID = id;
        }
    }
}
