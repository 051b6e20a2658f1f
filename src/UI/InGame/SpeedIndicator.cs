/*
 * Shows the player's ZVelocity every frame, rounded to a whole number and labelled km/h.
 */
using Gameplay.Player;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InGame
{
    public class SpeedIndicator : MonoBehaviour
    {
        private void Update()
        {
            GetComponent<Text>().text = $"{Snowboarder.Player().ZVelocity:F0} km/h";
        }
    }
}
