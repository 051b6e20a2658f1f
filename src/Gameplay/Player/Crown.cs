/*
 * Moves a crown onto whichever racer RankIndicator reports as first. Each LateUpdate it re-reads
 * the leader and eases toward that racer's CrownSlot, snapping exactly onto it within
 * snapDistance. Start picks one of two meshes depending on whether the level is special, and that
 * mesh spins constantly. The crown only copies the slot's rotation when isFollowingHeadRotation is
 * set.
 */
using LevelDesign;
using UnityEngine;
using UI.InGame;
using AlreNor.Services.DevTools.EventListener;

namespace Gameplay.Player
{
    public class Crown : MonoBehaviour
    {
        [SerializeField] private float snapDistance;
        [SerializeField] private float smoothTime;
        [SerializeField] private float rotationSpeed = 90;
        [SerializeField] private float heightOffset = 1;
        [SerializeField] private bool isFollowingHeadRotation;

        [SerializeField] private GameObject defaultMesh;
        [SerializeField] private GameObject specialRaceMesh;

        /// <summary>
        /// Keeps the previous leader when RankIndicator returns null, so the crown stays with
        /// whoever was last in first place.
        /// </summary>
        private CrownSlot target = null;

        private bool ShouldSnap => target != null && TargetDistance <= snapDistance;
        private float TargetDistance => Vector3.Distance(target.transform.position, transform.position);

        private Vector3 velocity;
        private Vector3 rotationVelocity;
        private float currentRotation;

        private GameObject currentMesh;
        private bool isSpecialLevel;

        void Start()
        {
            isSpecialLevel = LevelBuilder.IsSpecialLevel;
            defaultMesh.SetActive(!isSpecialLevel);
            specialRaceMesh.SetActive(isSpecialLevel);
            currentMesh = !isSpecialLevel ? defaultMesh : specialRaceMesh;
        }

        private void LateUpdate()
        {
            UpdateTarget();
            if (target != null)
            {
                UpdatePosition();
            }
            
            Rotate();
        }

        private void UpdateTarget()
        {
            var contender = RankIndicator.GetFirst();
            if (contender == null)
            {
                return;
            }

            target = contender.GetComponentInChildren<CrownSlot>(true);
        }


        private void Rotate()
        {
            // The special-level mesh spins about world Y and the default mesh about world Z, at
            // rotationSpeed degrees per second.
            if (isSpecialLevel)
                currentMesh.transform.Rotate(0, rotationSpeed * Time.deltaTime, 0, Space.World);
            else
                currentMesh.transform.Rotate(0, 0, rotationSpeed * Time.deltaTime, Space.World);
        }

        private void UpdatePosition()
        {
            transform.position = ComputePosition();
            if (isFollowingHeadRotation)
            {
                transform.rotation = ComputeRotation();
            }
        }

        private Quaternion ComputeRotation()
        {
            if (ShouldSnap)
            {
                return target.transform.rotation;
            }

            return Quaternion.Euler(Vector3.SmoothDamp(transform.rotation.eulerAngles, target.transform.rotation.eulerAngles, ref rotationVelocity, smoothTime));
        }

        private Vector3 ComputePosition()
        {
            // heightOffset is removed before damping and added back afterward, so the crown rests
            // that far above the slot. The smoothing time is divided by the distance clamped to
            // 0.5 to 1. For example, smoothTime 0.2 becomes 0.4 at half a unit or closer and stays
            // 0.2 at one unit or more.
            return (ShouldSnap
                ? target.transform.position
                : Vector3.SmoothDamp(transform.position - new Vector3(0, heightOffset, 0), target.transform.position, ref velocity, smoothTime / Mathf.Clamp(TargetDistance, 0.5f, 1f))) + new Vector3(0, heightOffset, 0);
        }
    }
}
