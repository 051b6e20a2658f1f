/*
 * Opens the loot box on the first mouse click by firing the Open animator trigger. A later click,
 * made more than three seconds after opening, flags a new skin and shows a video whose two
 * callbacks both return to the main scene.
 */
using AlreNor.Services.CustomUserData;
using UI.Shop;
using UnityEngine;

namespace UI.LootBox
{
    [RequireComponent(typeof(Animator))]
    public class LootBox : MonoBehaviour
    {
        private static readonly int TriggerName = Animator.StringToHash("Open");
        private Animator animator;
        private const int minimumDelay = 3;
        private float lastClick;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                HandleClick();
            }
        }

        private void HandleClick()
        {
            // A lastClick of zero means the box has not been opened yet; Time.time is stored after
            // opening as the reference moment.
            if (lastClick == 0)
            {
                Open();
                lastClick = Time.time;
            }
            else
            {
                // Clicks within the delay are ignored; for example, opened at 2 s, a click at 5.5
                // s passes because 3.5 > 3.
                if (Time.time - lastClick > minimumDelay)
                {
                    ShopMenu.hasUnlockedNewSkin = true;
                    SDKController.instance.ShowVideo(
                        (() => { UI.GameOver.MenuDirector.GoToMainScene(); }),
                        (() => { UI.GameOver.MenuDirector.GoToMainScene(); }),
                        (null));
                }
            }
        }

        private void Open()
        {
            animator.SetTrigger(TriggerName);
        }
    }
}
