// Stand-in for the Unity engine (UnityEngine.Video.VideoPlayer and its enums): plain state, no decoding. Prepare checks
// that the url can be read (a local file exists, or a real request to it answers with success).
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoAspectRatio
    {
        NoScaling = 0,
        FitVertically = 1,
        FitHorizontally = 2,
        FitInside = 3,
        FitOutside = 4,
        Stretch = 5
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }

    public class VideoPlayer : Behaviour
    {
        volatile bool prepared;
        bool preparing;
        [SerializeField] bool[] mutedTracks = new bool[0];

        [SerializeField] VideoSource m_Source;
        [SerializeField] string m_Url;
        [SerializeField] bool m_Looping;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitHorizontally;
        [SerializeField] VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.AudioSource;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] Camera m_TargetCamera;

        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public string url { get { return m_Url; } set { m_Url = value; } }
        public bool isLooping { get { return m_Looping; } set { m_Looping = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public VideoAspectRatio aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
        public VideoAudioOutputMode audioOutputMode { get { return m_AudioOutputMode; } set { m_AudioOutputMode = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public Camera targetCamera { get { return m_TargetCamera; } set { m_TargetCamera = value; } }
        public long frame { get; set; } = -1;
        public bool isPlaying { get; private set; }

        // May turn true on a background thread; read each frame.
        public bool isPrepared
        {
            get { return prepared; }
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute)
        {
            if (trackIndex >= mutedTracks.Length)
                System.Array.Resize(ref mutedTracks, trackIndex + 1);
            mutedTracks[trackIndex] = mute;
        }

        public void Prepare()
        {
            if (prepared || preparing || string.IsNullOrEmpty(url))
                return;
            preparing = true;
            string target = url;
            Task.Run(async () =>
            {
                bool ok;
                try
                {
                    var uri = new System.Uri(target, System.UriKind.RelativeOrAbsolute);
                    if (!uri.IsAbsoluteUri || uri.IsFile)
                    {
                        ok = File.Exists(uri.IsAbsoluteUri ? uri.LocalPath : target);
                    }
                    else
                    {
                        using (var response = await Networking.UnityWebRequest.Client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                            ok = response.IsSuccessStatusCode;
                    }
                }
                catch (System.Exception)
                {
                    ok = false;
                }
                // An unreadable url only leaves isPrepared false, with no error reported, whereas
                // Unity raises errorReceived.
                prepared = ok;
                preparing = false;
            });
        }

        // Prepares first when needed, as Unity does.
        public void Play()
        {
            Prepare();
            isPlaying = true;
            // Nothing decodes, so frame stays at 0 from here on, while in Unity it advances as the
            // video plays.
            if (frame < 0)
                frame = 0;
        }

        public void Pause()
        {
            Prepare();
            isPlaying = false;
        }
    }
}
