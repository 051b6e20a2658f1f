/*
 * Enlarges riders' heads each time the player is reset by raising the player's camera anchor and
 * turning on animator layer 2 on every snowboarder. Nothing happens until the first "reset_player"
 * event.
 */
using Gameplay;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes {
    public class BigHeadMode : MonoBehaviour {
        private GameCamera gameCamera;
        private Snowboarder player;

        private void Start() {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("reset_player", gameObject, a => {
                Apply();
            });
        }
        
        private static void Apply() {
            var cameraAnchor = Snowboarder.Player().GetComponentInChildren<CameraAnchor>();
            // Adds one more world unit with every reset event.
            cameraAnchor.transform.position += Vector3.up;
            
            foreach (var boarder in FindObjectsOfType<Snowboarder>()) {
                var stickman = boarder.GetComponentInChildren<Stickman>();
                var animator = stickman.GetComponentInChildren<Animator>();
                // A weight of 1 makes animator layer 2 fully override the layers beneath it.
                animator.SetLayerWeight(2, 1);
            }
        }
    }
}
