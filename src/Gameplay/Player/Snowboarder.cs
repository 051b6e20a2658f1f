/*
 * Runs one racer's movement, state and death on a Rigidbody. Awake parks the racer as a kinematic
 * body without gravity in a waiting pose, and Race hands it over to physics. While racing, each
 * Update clamps forward speed into a window moved by a fading booster bonus minus a fading malus,
 * feeds blend values to the child Stickman, raycasts for ground and turns the Stickman to face its
 * velocity. Collisions and triggers turn boosters, obstacles, finish lines and bot-on-player hits
 * into named EventListenerCenter events. Die freezes the body, moves the camera target onto the
 * ragdoll and throws the board.
 */
using FX;
using JetBrains.Annotations;
using LevelDesign;
using AlreNor.Services.DevTools.EventListener;
using UI.InGame;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Gameplay.Player
{
    // Hierarchy: Snowboarder -> |LOD Group| -> Stickman -> |Animator| -> |Skinned Mesh Renderer / Sub Mesh|
    [SelectionBase]
    public class Snowboarder : MonoBehaviour
    {
        [Header("config")]
        [SerializeField]
        public bool IsBot;
        [SerializeField]
        float aerialSmoothing;
        [SerializeField]
        int deathEjectionForce;

        [Header("speed")]
        [SerializeField]
        internal float ForwardMinimumSpeed;
        [SerializeField]
        public float ForwardMaximumSpeed;
        [SerializeField]
        internal float TurningForce = 25;
        [Header("boost")]
        [SerializeField]
        public float boosterSpeedBoost;
        [SerializeField]
        float malusSpeedBoost;
        [SerializeField]
        internal float BoosterDuration;
        [SerializeField]
        internal float malusDuration;

        [Header("internal")]
        [SerializeField]
        public float minDistanceFromGround;
        [SerializeField]
        GameObject ragdollRoot;
        [SerializeField]
        GameObject board;
        [SerializeField]
        ParticleSystem frontSnow;
        [SerializeField]
        public ParticleSystem impactFxPrefab;
        [SerializeField]
        GameObject fxTrailBoost;

        [Header("debug")]
        [UsedImplicitly]
        [SerializeField]
        float velocity;
        [UsedImplicitly]
        [SerializeField, Range(-1, 1)]
        float xVelocityNormalized;

        public bool IsInAir { get; private set; }
        public bool IsRacing;
        public bool IsDead { get; private set; }
        /// <summary>
        /// SnowboarderRotor reads this to decide whether a jump allows flips.
        /// </summary>
        public int LastCollisionLayer { get; private set; }

        /// <summary>
        /// Negative infinity makes the booster bonus zero until the first booster.
        /// </summary>
        float lastBoosterTriggerTime;
        /// <summary>
        /// Set in Awake so the malus timer starts already expired and gives zero malus.
        /// </summary>
        float lastMalusTriggerTime;
        Vector3 previousVelocity;
        float aerialVelocity;
        public bool IsInvincible;
        [SerializeField]
        private float boosterFxDuration;
        SkinnedMeshRenderer skinnedMeshRenderer;
        Animator failFx;
        /// <summary>
        /// Blocks every trigger for one second after a head fall and decides whether OnLand reports
        /// success.
        /// </summary>
        float lastHeadCollisionTime;
        /// <summary>
        /// Raised with true only when more than one second has passed since the last head fall.
        /// </summary>
        public System.Action<bool> OnLand;

        internal Rigidbody Body => GetComponent<Rigidbody>();
        internal Stickman Stickman => GetComponentInChildren<Stickman>();
        Vector3 CurrentDirection => GetComponent<Rigidbody>() == null ? Vector3.zero : GetComponent<Rigidbody>().velocity.normalized;
        public Vector3 Forward => GetComponentInChildren<Stickman>().transform.forward;

        Animator FailFx
        {
            get
            {
                if(failFx == null)
                    failFx = FindObjectOfType<InGameGui>().failBoostFx;
                return failFx;
            }
        }

        internal float XVelocity
        {
            get
            {
                return GetComponent<Rigidbody>().velocity.x;
            }
            private set
            {                
                var velocity = GetComponent<Rigidbody>().velocity;
                velocity.x = Mathf.Clamp(value, -TurningForce, TurningForce);
                if (!float.IsNaN(velocity.x))
                    GetComponent<Rigidbody>().velocity = velocity;
            }
        }

        public float ZVelocity
        {
            get
            {
                return GetComponent<Rigidbody>().velocity.z;
            }

            private set
            {
                // Replaces only z and keeps the x and y that physics produced.
                var velocity = GetComponent<Rigidbody>().velocity;
                velocity.z = value;
                GetComponent<Rigidbody>().velocity = velocity;
            }
        }

        void Awake()
        {
            lastBoosterTriggerTime = Mathf.NegativeInfinity;
            lastMalusTriggerTime = Time.time - malusDuration;

            // SnowBoardController is optional; bots drive through IAController instead.
            var controller = GetComponent<SnowBoardController>();
            if (controller != null)
                controller.enabled = !IsBot;
            GetComponent<IAController>().enabled = IsBot;

            // Until Race runs, the body is kinematic with no gravity, the ragdoll is hidden and
            // the board collider is off, so the racer stays in place.
            ragdollRoot.SetActive(false);
            board.GetComponent<Collider>().enabled = false;
            GetComponent<Rigidbody>().useGravity = false;
            GetComponent<Rigidbody>().isKinematic = true;
            if (frontSnow != null)
                frontSnow.enableEmission = false;
            GetComponentInChildren<Stickman>().WaitMode();
            skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

            // Victory ends racing for every snowboarder, whichever way the race ended.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, OnVictory);
        }

        [ContextMenu("StartRace")]
        public void Race()
        {
            GetComponent<Rigidbody>().useGravity = true;
            GetComponent<Rigidbody>().isKinematic = false;
            GetComponentInChildren<Stickman>().Race();
            IsRacing = true;
            if (frontSnow != null)
                frontSnow.enableEmission = true;
        }

        /// <summary>
        /// Set by a booster whose name contains "Jumper". For two seconds it makes obstacles
        /// harmless and keeps bots out of the bot collision branch.
        /// </summary>
        bool isbig;
        float time;

        /// <summary>
        /// The order matters: speed is clamped first, the pose compares velocity with the previous
        /// frame, and the rotation reads the IsInAir value just refreshed.
        /// </summary>
        void Update()
        {
            if (isbig)
            {
                time += Time.deltaTime;
                if (time >= 2)
                {
                    isbig = false;
                    time = 0;
                }
            }
            if (IsRacing)
            {
                GoForward();
                UpdateSnowboarderPose();
                UpdateLandedState();
                UpdateSnowboarderRotation();
            }
        }

        public void OnUpgrade()
        {
            GetComponentInChildren<Stickman>().OnUpgrade();
        }
        public void MoveX(float lateralForce)
        {
            XVelocity = lateralForce * TurningForce;
        }

        void UpdateLandedState()
        {
            var raycastResult = new RaycastHit();
            // The ray only hits the Default layer and ignores triggers. A hit within
            // minDistanceFromGround means grounded; the name wasInAir holds the current state.
            var wasInAir = !(Physics.Raycast(transform.position, Vector3.down, out raycastResult, minDistanceFromGround, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore) && raycastResult.distance <= minDistanceFromGround);

            if (wasInAir)
                GetComponentInChildren<Stickman>().OnJump();
            else
                GetComponentInChildren<Stickman>().OnLand(0);
            IsInAir = wasInAir;
        }

        void GoForward()
        {
            // Example: minimum 10, maximum 20 and a booster peak of 5 just triggered give a window
            // of 15 to 25. After BoosterDuration the window returns to 10 to 20.
            ZVelocity = Mathf.Clamp(ZVelocity, ForwardMinimumSpeed + GetBoosterBonusSpeed(), ForwardMaximumSpeed + GetBoosterBonusSpeed());
            velocity = ZVelocity;
        }

        float GetBoosterBonusSpeed()
        {
            // Each term fades linearly from full to zero. With a booster peak of 10 and a duration
            // of 2, half a second after the trigger the power is 0.75 and the bonus is 7.5. The
            // result goes negative while the malus dominates.
            var timerFromLastBoost = Time.time - lastBoosterTriggerTime;
            var boosterPower = 1 - Mathf.Clamp01(timerFromLastBoost / BoosterDuration);
            var boost = boosterSpeedBoost * boosterPower;

            timerFromLastBoost = Time.time - lastMalusTriggerTime;
            boosterPower = 1 - Mathf.Clamp01(timerFromLastBoost / malusDuration);
            var malus = malusSpeedBoost * boosterPower;

            return boost - malus;
        }
        void UpdateSnowboarderPose()
        {
            // On the first racing frame the previous velocity is zero, so acceleration is skipped.
            if (previousVelocity != Vector3.zero)
            {
                var acceleration = (GetComponent<Rigidbody>().velocity - previousVelocity) / Time.deltaTime;

                var boosterBonusSpeed = GetBoosterBonusSpeed();
                // Stickman clamps this blend to [-1, 1], so a strong bonus saturates it.
                GetComponentInChildren<Stickman>().ZBlend = ZVelocity / ForwardMaximumSpeed + boosterBonusSpeed;

                // The boost trail shows for 1.5 seconds after the latest booster.
                boosterFxDuration = 1.5f;
                var trailActive = Time.time - lastBoosterTriggerTime < boosterFxDuration;
                if(fxTrailBoost) fxTrailBoost.SetActive(trailActive);

                GetComponentInChildren<Stickman>().XBlend = acceleration.x / TurningForce;
            }

            previousVelocity = GetComponent<Rigidbody>().velocity;
        }

        void UpdateSnowboarderRotation()
        {
            var velocityAngle = Quaternion.LookRotation(GetComponent<Rigidbody>().velocity).eulerAngles;
            var rotation = GetComponentInChildren<Stickman>().transform.rotation.eulerAngles;


            // In the air, pitch eases from the Stickman's current pitch toward the velocity pitch.
            // On the ground the velocity direction is applied directly.
            if (IsInAir) velocityAngle.x = Mathf.SmoothDampAngle(rotation.x, velocityAngle.x, ref aerialVelocity, aerialSmoothing, float.PositiveInfinity, Time.deltaTime);
            GetComponentInChildren<Stickman>().transform.rotation = Quaternion.Euler(velocityAngle);
        }

        void OnVictory(bool isRaceFinished)
        {
            IsRacing = false;
            skinnedMeshRenderer.enabled = true;
        }

        static Snowboarder player;
        public static Snowboarder Player()
        {
            if (player == null) ResetPlayer();
            return player;
        }
        public static void ResetPlayer()
        {
            // Takes the first non-bot found; the scene search has no guaranteed order.
            player = FindObjectsOfType<Snowboarder>().ToList().Find(s => !s.IsBot);
            // reset_player fires only when a player was found.
            if (player != null) EventListenerCenter.Default.Trigger("reset_player", true);
        }

        public static List<Snowboarder> FindContenders()
        {
            return FindObjectsOfType<Snowboarder>().ToList().FindAll(s => s.IsBot);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            var position = transform.position;
            if (CurrentDirection != Vector3.zero)
                Gizmos.DrawLine(position, position + CurrentDirection * 10);
            Gizmos.DrawCube(position - Vector3.down * minDistanceFromGround, Vector3.one * 0.5f);
        }

        void OnCollisionEnter(Collision other)
        {
            // The layer is recorded on every collision, before any tag checks.
            LastCollisionLayer = other.gameObject.layer;
            Instantiate(impactFxPrefab, other.contacts[0].point, Quaternion.identity);
            if (other.gameObject.CompareTag("Booster"))
            {
                if (other.gameObject.name.Contains("Jumper"))
                {
                    isbig = true;
                }
                TriggerBooster();
            }
            // The player's death ends the race as a loss and reports the pattern and object that
            // killed it.
            if (other.gameObject.CompareTag("Obstacle") && !IsInvincible && isbig == false)
            {
                Die();
                if (!IsBot)
                {
                    EventListenerCenter.Default.Trigger("victory", false);

                    var patternComponentParent = other.gameObject.GetComponentInParent<Pattern>();
                    var killedByWhat = patternComponentParent == null ? "unknown_pattern" : patternComponentParent.name;
                    EventListenerCenter.Default.Trigger("death_cause", "killed by:" + killedByWhat + ":" + other.gameObject.name);
                }
            }
            // A racing bot that touches the player dies, raises contender_hit and freezes time.
            // Only collisions outside this branch raise OnLand and a Stickman landing.
            if (IsBot && isbig == false)
            {
                if (!IsDead && IsRacing)
                {
                    var otherSnowboarder = other.gameObject.GetComponent<Snowboarder>();
                    if (otherSnowboarder != null && !otherSnowboarder.IsBot)
                    {
                        EventListenerCenter.TriggerEvent("contender_hit", true);
                        Die();
                        FindObjectOfType<TimeStopper>().Freeze();
                    }
                }
            }
            else
            {
                OnLand?.Invoke(Time.time - lastHeadCollisionTime > 1);
                GetComponentInChildren<Stickman>().OnLand(other.relativeVelocity.magnitude);
            }
        }

        [ContextMenu("Die")]
        internal void Die()
        {
            // Runs at most once, and only while racing.
            if (IsDead || !IsRacing)
                return;

#pragma warning disable 618
            // Turning the component off stops Update, and with it speed clamping and posing.
            enabled = false;
#pragma warning restore 618
            GetComponentInChildren<Stickman>().OnDeath();

            // Kill collider, eject ragdoll
            GetComponent<Collider>().enabled = false;
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            var cameraTarget = GetComponentInChildren<CameraTarget>().transform;
            // The camera target is moved under the ragdoll's first child, so the camera follows
            // the falling body.
            cameraTarget.SetParent(ragdollRoot.transform.GetChild(0));
            cameraTarget.localPosition = Vector3.zero;
            ragdollRoot.SetActive(true);

            // Knock board off
            board.GetComponent<Collider>().enabled = true;
            var boardBody = board.GetComponent<Rigidbody>();
            boardBody.interpolation = RigidbodyInterpolation.Interpolate;
            boardBody.isKinematic = false;
            // Uses world up and world forward, not the racer's facing.
            var force = Vector3.up * deathEjectionForce + Vector3.forward * deathEjectionForce;
            boardBody.AddForce(force, ForceMode.VelocityChange);
            boardBody.AddTorque(Random.onUnitSphere * deathEjectionForce);

            // Too lazy to configure proper case, just add force after ragdoll activation
            ragdollRoot.GetComponentsInChildren<Rigidbody>().ToList().ForEach(
                r => r.AddForce(force / 2 + Random.insideUnitSphere * deathEjectionForce / 2, ForceMode.VelocityChange)
            );

            // Event
            IsDead = true;
            GetComponentInChildren<Stickman>().Die();

            // After three seconds OnDestroy raises snowboarder_death.
            Destroy(gameObject, 3);

            GetComponent<Collider>().enabled = false;
        }

        void OnDestroy()
        {
            EventListenerCenter.Default.Trigger("snowboarder_death", this);
        }

        void OnTriggerEnter(Collider other)
        {
            // Prevents multiple triggers on head collision
            if (Time.time - lastHeadCollisionTime < 1)
                return;

            if (other.CompareTag("Booster")) TriggerBooster();
            if (other.CompareTag("Finish"))
            {
                if (!IsBot)
                {  
                    // The player wins only if still alive; a bot reports finished with itself as
                    // the payload.
                    if (!IsDead) EventListenerCenter.Default.Trigger("victory", true);
                }                    
                else
                    EventListenerCenter.Default.Trigger("finished", this);
            }
        }

        internal void TriggerBooster()
        {
            // Gives an instant push along the racer's forward and restarts the fading speed bonus.
            GetComponent<Rigidbody>().AddForce(transform.forward * boosterSpeedBoost, ForceMode.VelocityChange);
            lastBoosterTriggerTime = Time.time;
            if (fxTrailBoost != null)
                fxTrailBoost.GetComponentInChildren<ParticleSystem>().Play();
        }

        public void OnFellOnHead()
        {
            FailFx.gameObject.SetActive(true);
            FailFx.Play("FailFlip");
            GetComponentInChildren<Stickman>().OnFellOnHead();
            lastHeadCollisionTime = Time.time;
            // Pushes backward, starts the malus timer and the one-second trigger lockout.
            GetComponent<Rigidbody>().AddForce(transform.forward * -malusSpeedBoost, ForceMode.VelocityChange);
            lastMalusTriggerTime = Time.time;
        }
    }
}
