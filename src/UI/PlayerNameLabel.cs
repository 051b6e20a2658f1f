/*
 * Shows a name label over bot snowboarders. Awake copies the bot's name and body colour onto the
 * Text. Each frame the label points at the game camera, and its Canvas shows only within
 * maxDisplayDistance. The human player's label deactivates itself.
 */
using Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerNameLabel : MonoBehaviour
    {
        [SerializeField] private float maxDisplayDistance;

        private GameCamera gameCamera;
        private Gameplay.Player.Snowboarder snowboarder;

        // Unity methods

        void Awake()
        {
            snowboarder = GetComponentInParent<Gameplay.Player.Snowboarder>();
            string playerName = snowboarder.name;
            if (snowboarder.IsBot)
            {
                var nameLabel = GetComponentInChildren<Text>();
                var color = snowboarder.GetComponentInChildren<SkinnedMeshRenderer>().material.color;
                nameLabel.text = playerName;
                nameLabel.color = color;
                gameCamera = FindObjectOfType<GameCamera>();
            }
            else
            {
                // Deactivating also stops Update from running. Update uses gameCamera, which is
                // only assigned for bots.
                gameObject.SetActive(false);
            }
        }

        void Update()
        {
            UpdateDisplay();
            UpdateRotation();
        }

        // Methods

        private void UpdateDisplay()
        {
            GetComponentInChildren<Text>().text = snowboarder.name;
            var distance = Vector3.Distance(gameCamera.transform.position, this.transform.position);
            var isShown = distance <= maxDisplayDistance;
            GetComponent<Canvas>().enabled = isShown;
        }

        private void UpdateRotation()
        {
            this.transform.LookAt(gameCamera.transform.position);
        }
    }
}
