/*
 * Lazily created singleton that plays clips by name through an AudioSource and clip array supplied
 * from outside. SetAudioSource and SetAudioClip ignore null or empty input, so earlier values
 * stay, and both must be set before PlayAudio can find and play a clip.
 */
using UnityEngine;

public class AudioController 
{
    private AudioSource audio;
    private AudioClip[] audioClips;

    private static AudioController _instance;

    public static AudioController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AudioController();
            }
            return _instance;
        }
    }

    public void SetSound (float sound)
    {
        audio.volume = sound;
    }

    public void SetAudioClip(AudioClip[] clips)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        audioClips = clips;
    }

    public void SetAudioSource(AudioSource source)
    {
        if (source == null)
        {
            return;
        }
        audio = source;
    }

    public bool PlayAudio (string sourcename, bool isLoop = false, bool iswait = false)
    {
        if (audio == null)
        {
            return false;
        }

        AudioClip clip = GetAudioByName(sourcename);
        if (clip == null)
        {
            return false;
        }
        // When the main source is busy, a clone of its GameObject plays the clip, so the current
        // sound keeps going.
        if (iswait && audio.isPlaying)
        {
            GameObject clone = MonoBehaviour.Instantiate(audio.gameObject);
            AudioSource source = clone.GetComponent<AudioSource>();
            source.clip = clip;
            source.loop = isLoop;
            source.Play();
            if (!isLoop)
            {
                MonoBehaviour.Destroy(clone, clip.length);
            }
        }
        else
        {
            // This swaps the main source's clip, cutting off whatever it was playing.
            audio.clip = clip;
            audio.loop = isLoop;
            audio.Play();
        }
        
        return true;
    }

    //按名字获取音频
    public AudioClip GetAudioByName(string name)
    {
        if (name == null || name == string.Empty)
        {
            return null;
        }

        // The search is linear and the first clip with a matching name wins when names repeat.
        for (int i = 0; i < audioClips.Length; i++)
        {
            if (audioClips[i].name == name)
            {
                return audioClips[i];
            }
        }
        return null;
    }
}
