/*
 * Pairs an AudioMixerGroup with a string ID so SoundManagerComponent.GetIdentifiedMixer can find
 * it.
 */
using System;
using UnityEngine.Audio;

namespace AlreNor.Services.GameTools.Sound.models
{
    [Serializable]
	public class IdentifiedMixer
	{
		public string ID;

		public AudioMixerGroup Mixer;

		public IdentifiedMixer(AudioMixerGroup mixer, string id)
		{
			Mixer = mixer;
			ID = id;
		}
	}
}
