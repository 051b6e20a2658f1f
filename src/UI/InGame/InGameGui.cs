/*
 * Moves this GUI each frame by the camera's screen-space motion, scaled by multiplier and eased by
 * SmoothDamp, so the overlay sways with camera movement.
 */
using Gameplay;
using UnityEngine;

namespace UI.InGame
{
    public class InGameGui : MonoBehaviour
    {
        private GameCamera gameCamera;
        [SerializeField] private float smoothing;
        [SerializeField] private float multiplier;
        public Animator flipBoostFx;
        public Animator failBoostFx;

        private Vector3 positionVelocity;

        void Awake()
        {
            gameCamera = FindObjectOfType<GameCamera>();
        }

        void Update()
        {
            Vector2 targetPosition = gameCamera.CameraScreenSpaceMotion * multiplier;
            // SmoothDamp reads and writes positionVelocity, so that field must persist between
            // frames for the easing to stay continuous.
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref positionVelocity, smoothing);
        }
    }
}
