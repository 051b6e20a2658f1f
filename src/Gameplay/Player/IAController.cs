/*
 * Steers an AI snowboarder with two sphere-cast feelers ahead of it, turned left and right by
 * fovAngle and tilted by upAngle. Each FixedUpdate, a hit on an attraction layer pulls toward its
 * side with double weight and a hit on an avoidance layer pushes away, and closer hits count for
 * more. The sum plus a tie-break term is scaled by avoidanceForce, damped and passed to the
 * Snowboarder's MoveX. Hit points are kept for the gizmos shown when the object is selected.
 */
using Gameplay;
using AlreNor.Tools.Class;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Gameplay.Player
{
    public class IAController : MonoBehaviour
    {
        private readonly List<Vector3> hits = new List<Vector3>();

        [Header("configuration")]
        [SerializeField] private float distance;
        [SerializeField] private float fovAngle;
        [SerializeField] private float upAngle;
        [SerializeField] private float inputSmoothing;
        [FormerlySerializedAs("avoidance")]
        [SerializeField] private float avoidanceForce;
        [SerializeField] private float sphereSize;
        [SerializeField] private LayerMask avoidanceMask;
        [SerializeField] private LayerMask attractionMask;

        private float inputChangeVelocity;

        [Header("debug values")]
        [SerializeField, Range(-1, 1)] private float iaInput;
        [SerializeField] private float left;
        [SerializeField] private float right;
        [SerializeField] private float total;

        /// <summary>
        /// Random for each instance; used only to break near-ties in ComputeDecisionForce.
        /// </summary>
        private bool isRightHanded;
        private Snowboarder Snowboarder => GetComponentInChildren<Snowboarder>();
        private RaycastHit hitInfo;

        private Ray tmpRay;

        private void Awake()
        {
            isRightHanded = RandomUtils.RandomBool();
        }

        private void FixedUpdate()
        {
            hits.Clear();
            float rawInput = CheckAhead() * avoidanceForce;
            // fixedDeltaTime is passed explicitly because this runs in the physics step.
            iaInput = Mathf.SmoothDamp(iaInput, rawInput, ref inputChangeVelocity, inputSmoothing, float.PositiveInfinity, Time.fixedDeltaTime);

            GetComponentInChildren<Snowboarder>().MoveX(iaInput);
        }

        private float CheckAhead()
        {   
            left = 0;
            right = 0;

            // Negative values steer left. Attraction on the left makes left more negative, while
            // an obstacle on the left adds a positive value, steering right.
            left -= TestAttraction(true) * 2;
            left += TestAvoidance(true);

            right += TestAttraction(false) * 2;
            right -= TestAvoidance(false);

            total = right + left + ComputeDecisionForce();

            return total;
        }

        private float TestAttraction(bool isLeft)
        {
            return TestStache(GetLateralFocusPosition(isLeft), attractionMask);
        }

        private float ComputeDecisionForce()
        {
            var rightValue = Mathf.Abs(right);
            var leftValue = Mathf.Abs(left);

            var avoidancePower = leftValue + rightValue;
            var attractionEquilibrium = Mathf.Abs(leftValue - rightValue);
            // Breaks a near-tie. When the two sides add up to at least 1 and differ by at most
            // 0.25, one side's value is added again. For example, left -0.6 and right 0.5 give a
            // total of 1.1 and a difference of 0.1, so a right-handed racer adds 0.5, making the
            // total 0.4.
            var isDecisionToTake = avoidancePower >= 1f && attractionEquilibrium <= 0.25f;
            float turningForce = 0;
            if (isDecisionToTake)
            {
                turningForce = isRightHanded
                    ? right
                    : left;
            }

            return turningForce;
        }

        private float TestAvoidance(bool isLeft)
        {
            return TestStache(GetLateralFocusPosition(isLeft), avoidanceMask);
        }

        private float TestStache(Vector3 position, LayerMask mask)
        {
            var start = transform.position;

            tmpRay.origin = start;
            tmpRay.direction = (position - start).normalized;

            if (!Physics.SphereCast(tmpRay, sphereSize, out hitInfo, distance, mask, QueryTriggerInteraction.Ignore))
            {
                return 0;
            }

            // A hit on the opposite side of the racer from the feeler's direction is ignored.
            var hitDirection = Mathf.Sign(hitInfo.point.x - start.x);
            if (hitDirection != Mathf.Sign(tmpRay.direction.x))
            {
                return 0;
            }

            hits.Add(hitInfo.point);
            // The score falls linearly with distance; for example, a hit at 30 with a distance of
            // 40 scores 0.25.
            return 1 - hitInfo.distance / distance;
        }

        private Vector3 GetLateralFocusPosition(bool isLeft)
        {
            Quaternion rotation = Quaternion.Euler(upAngle, !isLeft ? fovAngle * 1 : fovAngle * -1, 0);
            return transform.position + rotation * GetComponentInChildren<Snowboarder>().Forward * distance;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            DrawStache(GetLateralFocusPosition(true));
            DrawStache(GetLateralFocusPosition(false));

            Gizmos.color = new Color(1, 0, 0, 0.5f);
            hits.ForEach(h => Gizmos.DrawSphere(h, 1));
        }

        private void DrawStache(Vector3 position)
        {
            Gizmos.DrawLine(transform.position, position);
            Gizmos.DrawSphere(position, sphereSize);
        }
    }
}
