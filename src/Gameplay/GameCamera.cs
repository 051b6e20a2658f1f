/*
 * Follows the player with a smoothed chase camera. When the "gamestart" event fires it looks up
 * the player's CameraTarget and CameraAnchor. After that, each LateUpdate damps the camera's
 * position toward the anchor, turns it to face the target and widens the field of view while the
 * player is airborne. Position is updated before rotation, so the look direction comes from the
 * camera's new position. The velocity fields persist between frames because SmoothDamp keeps its
 * state in them.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace Gameplay
{
    public class GameCamera : MonoBehaviour
    {
        [SerializeField] private float minFov = 75;
        [SerializeField] public float maxFov = 120;
        [SerializeField] private float fovSmooth = 1f;
        [SerializeField] public float positionSmoothing;
        [SerializeField] public float RotationSmoothing;

        /// <summary>
        /// Scales the camera roll, which comes from the yaw damping velocity; 0 turns banking off.
        /// </summary>
        [SerializeField] [Range(0, 1)] private float cameraTilt;

        private bool isMoving = true;
        public bool RotationSmoothingEnabled = true;

        public CameraTarget cameraTarget;
        public CameraAnchor cameraAnchor;

        public Camera Camera => GetComponent<Camera>();

        private Vector3 positionVelocity;
        private float xAngleVelocity;
        private float fovVelocity;
        private float yAngleVelocity;

        /// <summary>
        /// Set each frame to the world-space distance the camera moved in the last UpdatePosition.
        /// </summary>
        public Vector2 CameraScreenSpaceMotion;

        private void Awake()
        {
            Application.targetFrameRate = 60;
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, RaceStarted);
        }

        private void RaceStarted(bool obj)
        {
            cameraTarget = Player.Snowboarder.Player().GetComponentInChildren<CameraTarget>();
            cameraAnchor = Player.Snowboarder.Player().GetComponentInChildren<CameraAnchor>();
        }

        private void LateUpdate()
        {
            // Both stay null until RaceStarted assigns them, so the camera does not move before
            // the race starts.
            if (cameraTarget == null || cameraAnchor == null)
            {
                return;
            }
            UpdatePosition();
            UpdateRotation();
            UpdateFov();
        }

        private void UpdateFov()
        {
            var player = Player.Snowboarder.Player();
            if (player == null)
                return;

            bool isInAir = player.IsInAir;

            var fov = isInAir
                ? maxFov
                : minFov;
            // Returning to the ground uses half the smoothing time; for example, fovSmooth 1 eases
            // back to minFov with a time of 0.5.
            var time = isInAir
                ? fovSmooth
                : fovSmooth / 2f;

            GetComponent<Camera>().fieldOfView = Mathf.SmoothDamp(GetComponent<Camera>().fieldOfView, fov, ref fovVelocity, time);
        }

        private void UpdateRotation()
        {
            var targetEulers = Quaternion.LookRotation(cameraTarget.transform.position - transform.position).eulerAngles;
            if (RotationSmoothingEnabled)
            {
                var finalEulers = transform.rotation.eulerAngles;

                finalEulers.x = Mathf.SmoothDampAngle(finalEulers.x, targetEulers.x, ref xAngleVelocity, RotationSmoothing);
                finalEulers.y = Mathf.SmoothDampAngle(finalEulers.y, targetEulers.y, ref yAngleVelocity, RotationSmoothing);
                // Roll is not damped itself but taken from the yaw's angular velocity; for
                // example, a velocity of 20 degrees per second with a tilt of 0.5 gives -10
                // degrees of roll.
                finalEulers.z = yAngleVelocity * -cameraTilt;

                GetComponent<Camera>().transform.rotation = Quaternion.Euler(finalEulers);
            } else
            {
                GetComponent<Camera>().transform.rotation = Quaternion.Euler(targetEulers);
            }
        }

        private void UpdatePosition()
        {
            if (!isMoving)
                return;

            Vector3 before = transform.position;

            transform.position = Vector3.SmoothDamp(transform.position, cameraAnchor.transform.position, ref positionVelocity, positionSmoothing);
            
            Vector3 after = transform.position;

            CameraScreenSpaceMotion = after - before;
        }
    }
}
