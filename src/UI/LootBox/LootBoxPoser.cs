/*
 * Makes the Animator on this object play the Lootbox state from its start on Awake and again on
 * each re-enable.
 */
using UnityEngine;

namespace UI.LootBox
{
    public class LootBoxPoser : MonoBehaviour
    {
        private void Awake()
        {
            SetupPose();
        }

        private void OnEnable()
        {
            SetupPose();
        }

        private void SetupPose()
        {
            GetComponent<Animator>().Play("Lootbox", 0, 0);
        }
    }
}
