// Stand-in for the Unity engine (UnityEngine.Handheld): a vibration is counted (UnityHost.MediaHost.Vibrations).
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate()
        {
            UnityHost.MediaHost.Vibrate();
        }
    }
}
