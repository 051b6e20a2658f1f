/*
 * Makes the player a giant that smashes through obstacles. Apply scales the player up and disables
 * Player–Obstacle collisions on Awake and again on every reset to a player not yet scaled up, and
 * Update destroys any cached obstacle within MinDistance of the player.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes {
    public class GiantMode : MonoBehaviour {
        private List<GameObject> obstacles;

        private const double MinDistance = 5;

        private void Awake() {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("reset_player", gameObject, a => {
                Apply();
            });
            Apply();
        }

        private static void Apply() {
            var player = Snowboarder.Player();
            if (player.transform.localScale == Vector3.one * 4) return;
            player.transform.localScale = Vector3.one * 4;
            // Scales the ground clearance with the body, so a value of 0.5 becomes 2.
            player.minDistanceFromGround *= 4;
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Obstacle"));
        }

        private void OnDestroy() {
            // The layer collision matrix is global, so collisions must be turned back on or they
            // would stay off after the mode is gone.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Obstacle"), false);
        }

        private void Start() {
            // Collected in Start because the level's patterns are instantiated after this
            // component's Awake.
            obstacles = GameObject.FindGameObjectsWithTag("Obstacle").ToList();
        }

        private void Update() {
            // Walks backwards so RemoveAt does not shift unvisited entries. Destroy is deferred to
            // the end of the frame, so the destroyed obstacle's position can still be read for the
            // particles.
            for (var i = obstacles.Count - 1; i >= 0; i--) {
                if (Vector3.Distance(obstacles[i].transform.position, Snowboarder.Player().transform.position) > MinDistance) continue;
                Destroy(obstacles[i]);
                var destroyParticles = Instantiate(Snowboarder.Player().impactFxPrefab, obstacles[i].transform.position, Quaternion.identity);
                destroyParticles.transform.localScale = Vector3.one * 2;
                obstacles.RemoveAt(i);
            }
        }
    }
}
