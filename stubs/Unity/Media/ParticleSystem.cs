// Stand-in for the Unity engine (UnityEngine.ParticleSystem): plain playing and emission state, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] bool m_EnableEmission = true;

        public bool isPlaying { get; private set; }

        // Obsolete in Unity but still used by the project.
        public bool enableEmission
        {
            get { return m_EnableEmission; }
            set { m_EnableEmission = value; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
