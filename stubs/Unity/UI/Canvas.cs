// Stand-in for the Unity engine (UnityEngine.Canvas, UnityEngine.UI.LayoutRebuilder): no drawing, no layout.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        // The stand-in lays nothing out, so there is nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
