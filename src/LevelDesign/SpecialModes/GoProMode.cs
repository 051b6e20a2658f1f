/*
 * Gives a first-person view by attaching the player's camera anchor to the rider mesh and widening
 * the field of view. Each reset reattaches the anchor and subscribes to "gamestart". On the first
 * game start, after half a second, camera smoothing is cut and the rider's skinned mesh is hidden.
 */
using System.Collections;
using Gameplay;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes {
    public class GoProMode : MonoBehaviour {
        private GameCamera gameCamera;
        private bool isStarted;

        private void Awake() {
            gameCamera = FindObjectOfType<GameCamera>();
            // Raised to 110 once for the whole mode, not per reset.
            gameCamera.maxFov = 110;
            
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("reset_player", gameObject, a => {
                Apply();
            });
        }

        private void Apply() {
            var cameraAnchor = Snowboarder.Player().GetComponentInChildren<CameraAnchor>();
            var mesh = Snowboarder.Player().GetComponentInChildren<MeshRenderer>().transform;
            var rotor = Snowboarder.Player().GetComponentInChildren<SnowboarderRotor>();
            // Zero rotation speed stops the rotor turning the rider, which would otherwise swing
            // the attached camera.
            rotor.rotationSpeed = 0;
            cameraAnchor.transform.SetParent(mesh);
            // Half a unit above the mesh origin, about eye height for the rider.
            cameraAnchor.transform.localPosition = Vector3.up / 2;

            // A new subscription is added on every reset; isStarted makes sure only the first
            // GameStart call does anything.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, a => {
                StartCoroutine(GameStart());
            });

        }

        private IEnumerator GameStart() {
            if (!isStarted) {
                isStarted = true;
                yield return new WaitForSeconds(0.5f);
                // Zero smoothing makes the camera follow the anchor exactly, with no lag.
                gameCamera.positionSmoothing = 0;
                Snowboarder.Player().GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                // When a Crown exists, the mode removes itself after the setup.
                if (FindObjectOfType<Crown>())
                    Destroy(gameObject);
            }
        }
    }
}
