/*
 * Raises boost speed and duration by Multiplier. In Awake this applies to every snowboarder
 * present at that moment; on each reset it applies again to the player alone, which also turns off
 * the land boost.
 */
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes {
    public class MegaJumpMode : MonoBehaviour {
        private const int Multiplier = 5;

        private void Awake() {
            Apply();

            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("reset_player", gameObject, a => {
                BoostPlayer();
            });
        }

        private static void Apply() {
            foreach (var snowboarder in FindObjectsOfType<Snowboarder>()) {
                // A boost of 10 becomes 50 here, and a later reset multiplies the player's value
                // again.
                snowboarder.boosterSpeedBoost *= Multiplier;
                snowboarder.BoosterDuration *= Multiplier;
            }
        }

        private static void BoostPlayer() {
            var snowboarder = Snowboarder.Player();
            snowboarder.boosterSpeedBoost *= Multiplier;
            snowboarder.BoosterDuration *= Multiplier;
            // The true argument lets the rotor be found even when it is inactive.
            snowboarder.GetComponentInChildren<SnowboarderRotor>(true).isLandBoostEnabled = false;
        }
    }
}
