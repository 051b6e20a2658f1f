/*
 * Turns a horizontal drag into steering for the player. A press records a start point, and holding
 * the button maps the drag to a target input from -1 to 1. Each frame the applied input is damped
 * toward that target, more slowly in the air, and sent to MoveX.
 */
using LevelDesign;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace Gameplay.Player
{
    public class SnowBoardController : MonoBehaviour
    {
        [SerializeField] private float smoothOnGround = 0.15f;
        [SerializeField] private float smoothInAir = 1f;

        private float maxDrag;
        [SerializeField, Range(-1, 1)] private float currentInput;
        [SerializeField, Range(-1, 1)] private float targetInput;

        private Vector3 pressedPosition = Vector3.zero;
        private Vector2 lastDrag = Vector2.zero;

        private Snowboarder snowboarder;

        private float inputVelocity;

        private void Awake()
        {
            snowboarder = GetComponentInChildren<Snowboarder>();
            Input.multiTouchEnabled = false;
            // A drag of half the screen width gives full input.
            maxDrag = Screen.width / 2f;
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                OnPressed();
            }

            // After release, targetInput keeps its last value.
            if (Input.GetMouseButton(0))
            {
                UpdateSnowboarderDirection();
            }

            SmoothInput();

            snowboarder.MoveX(currentInput);
        }

        private void OnPressed()
        {
            pressedPosition = Input.mousePosition;

            var swipeRatio = snowboarder.XVelocity / snowboarder.TurningForce;
            // Shifts the start point by the current sideways velocity ratio so the steering
            // continues the current motion; for example, a ratio of 0.5 makes a fresh press start
            // at an input of 0.5.
            pressedPosition.x -= swipeRatio * maxDrag;
        }

        private void SmoothInput()
        {
            var smoothTime = snowboarder.IsInAir
                ? smoothInAir
                : smoothOnGround;

            currentInput = Mathf.SmoothDamp(currentInput, targetInput, ref inputVelocity, smoothTime);
        }

        private void UpdateSnowboarderDirection()
        {
            lastDrag = Input.mousePosition - pressedPosition;
            targetInput = Mathf.Clamp(lastDrag.x / maxDrag, -1f, 1f);
        }
    }
}
