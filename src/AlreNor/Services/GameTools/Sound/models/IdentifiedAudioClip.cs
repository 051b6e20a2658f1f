/*
 * Serializable clip paired with a string ID and a SoundType. SoundManager files playing sources
 * under Type, so Type decides which mute flag applies. The two-argument constructor leaves Type at
 * the enum's default value.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace AlreNor.Services.GameTools.Sound.models
{
    [Serializable]
    public class IdentifiedAudioClip
    {
        public string ID;
        [FormerlySerializedAs("type")] public SoundType Type;
        public AudioClip AudioClip;

        public IdentifiedAudioClip(AudioClip audioClip, string id)
        {
            AudioClip = audioClip;
            ID = id;
        }
        
        public IdentifiedAudioClip(AudioClip audioClip, string id, SoundType type)
        {
            AudioClip = audioClip;
            ID = id;
            Type = type;
        }

        public override string ToString()
        {
            return "IdentifiedAudioClip{ " + "\nID : " + ID + "\ntype : " + Type + "\nAudioClip" + AudioClip + "\n}";
        }
    }
}
