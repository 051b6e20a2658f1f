// Stand-in for the Unity engine (UnityEngine.Time): follows the host's loop, which steps frames with a fixed delta.
// Inside FixedUpdate (and the physics step) time and deltaTime are those of the fixed step, as in Unity.
using UnityHost;

namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return (float)(Engine.inFixedStep ? Engine.fixedTime : Engine.time); }
        }

        public static float deltaTime
        {
            get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)Engine.unscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return Engine.frameCount == 0 ? 0f : Engine.frameDelta; }
        }

        // The loop's own clock: unscaled time since the host started (or was reset).
        public static float realtimeSinceStartup
        {
            get { return (float)Engine.unscaledTime; }
        }

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = value; }
        }

        public static float fixedDeltaTime
        {
            get { return Engine.fixedDeltaTime; }
            set { Engine.fixedDeltaTime = value; }
        }

        public static int frameCount
        {
            get { return Engine.frameCount; }
        }
    }
}
