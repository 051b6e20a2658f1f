/*
 * Gives low gravity and a coin magnet. Global gravity is divided on Awake and restored on
 * OnDestroy, and every frame each coin within MagnetThreshold moves toward the player at Speed
 * units per second.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using UnityEngine;

namespace LevelDesign.SpecialModes {
    public class MoonGravityMode : MonoBehaviour {
        private List<Coin> coins;
        private const float Speed = 100;
        private const float MagnetThreshold = 42; // 600 * 0.07, не спрашивай откуда
        private const int GravityDenominator = 5; // Чтобы сила тяжести была как на Луне
        
        private void Awake() {
            // Physics.gravity is global, so the matching multiply in OnDestroy is needed to
            // restore it: (0,-9.81,0) becomes (0,-1.962,0) here.
            Physics.gravity /= GravityDenominator;
        }
        
        private void OnDestroy() {
            Physics.gravity *= GravityDenominator;
        }

        private void Start() {
            // Gathered in Start because the coins are spawned after this component's Awake.
            coins = FindObjectsOfType<Coin>().ToList();
        }

        private void Update() {
            // Destroyed coins compare equal to null in Unity, so collected coins drop out of the
            // list here.
            coins = coins.FindAll(c => c != null);
            if (Snowboarder.Player() == null) return;
            foreach (var coin in coins) {
                var playerPos = Snowboarder.Player().transform.position;
                var diff = playerPos - coin.transform.position;
                // Comparing squared lengths avoids a square root: the threshold becomes 1764.
                if (diff.sqrMagnitude > MagnetThreshold * MagnetThreshold)
                    continue;
                    
                coin.transform.Translate(Speed * diff.normalized * Time.deltaTime);
            }
        }
    }
}
