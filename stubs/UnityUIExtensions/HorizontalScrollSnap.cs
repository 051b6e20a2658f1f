// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions.HorizontalScrollSnap): no scrolling; it holds the
// page-changed event, which a host invokes to turn the page.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
    }
}
