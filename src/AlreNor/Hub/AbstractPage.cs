/*
 * Base of the hub's pages: HubPageController calls Init once the SDK is ready (which keeps the
 * controller and runs the page's AfterInit), then OnDisplay and OnClose as the page is shown or left.
 */
using UnityEngine;

namespace AlreNor.Hub
{
    public abstract class AbstractPage : MonoBehaviour
    {
        [SerializeField]
        protected GameObject Loader;

        protected HubPageController pageController;

        public abstract string Name { get; }

        public void Init(HubPageController pageController)
        {
            this.pageController = pageController;
            AfterInit();
        }

        protected virtual void AfterInit()
        {
        }

        public virtual void OnDisplay()
        {
        }

        public virtual void OnClose()
        {
        }
    }
}
