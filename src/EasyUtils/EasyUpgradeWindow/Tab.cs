using System;
using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    /// <summary>
    /// A tab of the upgrade window. A click on its Button shows it, hides the other tabs, then
    /// raises onClick with the clicked tab.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class Tab : MonoBehaviour
    {
        public static event Action<Tab> onClick;

        [SerializeField] private bool isShown;

        public bool IsShown => isShown;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Click);
        }

        private void Click()
        {
            foreach (var tab in FindObjectsOfType<Tab>())
            {
                tab.isShown = tab == this;
            }
            onClick?.Invoke(this);
        }
    }
}
