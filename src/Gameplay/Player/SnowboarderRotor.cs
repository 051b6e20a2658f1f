/*
 * Lets the player flip during jumps that start from chosen layers. Each LateUpdate checks whether
 * the Snowboarder is airborne and its last collision layer is in layersForRotation. While that
 * holds, holding the mouse button spins the rotor around its local X axis and adds up the degrees;
 * releasing eases the angle back. When the Snowboarder raises OnLand, a successful landing with at
 * least one rounded full spin triggers a booster, shows the UI flip message and raises "flip". The
 * count resets on every landing.
 */
using UI.InGame;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.Player
{
    [RequireComponent(typeof(Snowboarder))]
    public class SnowboarderRotor : MonoBehaviour
    {
        [SerializeField]
        public float rotationSpeed;
        [SerializeField]
        float smoothTime;
        [SerializeField]
        LayerMask layersForRotation;
        [SerializeField]
        Transform rotor;
        /// <summary>
        /// Signed degrees spun during the current jump.
        /// </summary>
        float totalRotation;
        float velocity;
        bool isLooping;
        bool isStartingLooping;
        Animator flipBoostFx;

        Snowboarder Snowboarder => GetComponent<Snowboarder>();
        /// <summary>
        /// Cached after the first successful lookup; stays null without an InGameGui, so callers
        /// check it.
        /// </summary>
        Animator BoostFx
        {
            get
            {
                if (flipBoostFx != null)
                {
                    return flipBoostFx;
                }
                var inGameGui = FindObjectOfType<InGameGui>();
                if (inGameGui != null)
                {
                    flipBoostFx = inGameGui.flipBoostFx;
                }
                return flipBoostFx;
            }
        }
        public bool isLandBoostEnabled = true;

        private void Start()
        {
            GetComponent<Snowboarder>().OnLand += Land;
        }

        void Land(bool isSuccessfulLanding)
        {
            // 200 degrees rounds to one spin, so a bit over half a turn already counts.
            var fullSpinsRounded = Mathf.Abs(Mathf.RoundToInt(totalRotation / 360));
            if (fullSpinsRounded >= 1 & isSuccessfulLanding)
            {
                if (isLandBoostEnabled)
                {
                    GetComponent<Snowboarder>().TriggerBooster();
                }
                if (BoostFx != null)
                {
                    BoostFx.gameObject.SetActive(true);
                    BoostFx.GetComponentInChildren<Text>().text = $"翻转成功 x{fullSpinsRounded}";
                    BoostFx.Play("OnBoost", 0, 0f);
                }
                EventListenerCenter.Default.Trigger("flip", fullSpinsRounded);
            }

            // Reset on every landing, successful or not.
            totalRotation = 0;
            velocity = 0;
        }

        void LateUpdate()
        {
            UpdateState();
            if (isStartingLooping)
            {
                // Entering a new jump discards leftover rotation.
                velocity = 0;
                totalRotation = 0;
            }

            if (isLooping)
                HandlePlayerRotation();
            else
                rotor.transform.localRotation = Quaternion.identity;
        }
        void UpdateState()
        {
            var loopingJumpState = IsInLoopingJump();
            // True only on the first frame of an eligible jump.
            isStartingLooping = !isLooping && loopingJumpState;
            isLooping = loopingJumpState;
        }
        void HandlePlayerRotation()
        {
            // Holding the button also drives the Stickman's airborne animator flag.
            Snowboarder.Stickman.InAir = Input.GetMouseButton(0);
            if (Input.GetMouseButton(0))
            {
                var playerRotation = rotationSpeed * Time.deltaTime;
                rotor.transform.Rotate(Vector3.right, playerRotation, Space.Self);
                totalRotation += playerRotation;
                velocity = 0;
            }
            else
            {
                // SmoothDampAngle heads for the nearest whole turn, so 400 settles at 360 and full
                // spins already made are kept for counting.
                totalRotation = Mathf.SmoothDampAngle(totalRotation, 0, ref velocity, smoothTime);
                rotor.localRotation = Quaternion.Euler(totalRotation, 0, 0);
            }
        }

        bool IsInLoopingJump()
        {
            var inAir = GetComponent<Snowboarder>().IsInAir;
            // True when the mask has the bit for the last collision layer.
            var isValidLayer = layersForRotation == (layersForRotation | (1 << (GetComponent<Snowboarder>()).LastCollisionLayer));

            return inAir && isValidLayer;
        }
    }
}
