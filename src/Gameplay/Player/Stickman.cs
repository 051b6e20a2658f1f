/*
 * Drives the character's Animator and effects. The XBlend and ZBlend setters smooth each target
 * with SmoothDamp over the time since their last call and write clamped "x" and "z" floats. InAir
 * wraps the animator's "inAir" bool, which also guards OnJump and OnLand so only real transitions
 * act. Update marks a tricky jump once the animator settles in "Air" and toggles snow and trails
 * by airborne state. A landing starts a coroutine that fades layer 1's weight from a force-based
 * start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Gameplay.Player
{
    public class Stickman : MonoBehaviour
    {
        [Header("lean")]
        [SerializeField]
        float xSmoothTime;
        [SerializeField]
        float xMaxSpeed;
        [SerializeField]
        float zSmoothTime;
        [SerializeField]
        float zMaxSpeed;

        [Header("impact")]
        [SerializeField]
        float maxCollisionForce;
        [SerializeField]
        float minCollisionForce;

        /// <summary>
        /// Snow particles that emit only while grounded.
        /// </summary>
        [SerializeField]
        List<ParticleSystem> trailParticles;
        [SerializeField]
        List<AnimationClip> trickPoses;
        [SerializeField]
        ParticleSystem trickGrabbingFx;
        [SerializeField]
        ParticleSystem trickGrabbedFx;
        [SerializeField]
        ParticleSystem trickLandingFx;

        Animator Animator => GetComponentInChildren<Animator>();

        float xVelocity;
        float xLastCall;
        public float XBlend
        {
            // SmoothDamp starts from the animator's current value and uses the time since the last
            // set, so the result does not depend on how often the setter is called.
            private get => GetComponentInChildren<Animator>().GetFloat("x");
            set
            {
                var deltaTime = Time.time - xLastCall;
                var newBlend = Mathf.SmoothDamp(XBlend, value, ref xVelocity, xSmoothTime, xMaxSpeed, deltaTime);
                GetComponentInChildren<Animator>().SetFloat("x", Mathf.Clamp(newBlend, -1f, 1));
                xLastCall = Time.time;
            }
        }

        float zVelocity;
        float zLastCall;
        public float ZBlend
        {
            private get => GetComponentInChildren<Animator>().GetFloat("z");
            set
            {
                var deltaTime = Time.time - zLastCall;
                var newBlend = Mathf.SmoothDamp(ZBlend, value, ref zVelocity, zSmoothTime, zMaxSpeed, deltaTime);
                GetComponentInChildren<Animator>().SetFloat("z", Mathf.Clamp(newBlend, -1f, 1));
                zLastCall = Time.time;
            }
        }
        public bool InAir { 
            get => GetComponentInChildren<Animator>().GetBool("inAir"); 
            set => GetComponentInChildren<Animator>().SetBool("inAir", value); 
        }

        bool isDead;
        bool trickyJump;
        public Action OnTrickyJumpLanded;
        Shuffler<AnimationClip> trickPoseRandomizer;
        Coroutine delayedInAirCoroutine;
        bool isInWaitMode;
        TrailRenderer[] trailRenderers;
        bool istrickGrabbingFxNotNull;

        bool istrickGrabbedFxNotNull;

        void Start()
        {
            istrickGrabbedFxNotNull = trickGrabbedFx != null;
            istrickGrabbingFxNotNull = trickGrabbingFx != null;
        }

        void Awake()
        {
            // Inactive trails are included because SetTrails switches their GameObjects on and
            // off.
            trailRenderers = GetComponentsInChildren<TrailRenderer>(true);

        }
        void Update()
        {
            var isTransitioning = GetComponentInChildren<Animator>().GetAnimatorTransitionInfo(0).IsName("Ride -> Air");
            var isInAirState = GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Air");
            // A jump becomes tricky once the animator is in "Air" and not still blending in from
            // "Ride".
            if (!isTransitioning && isInAirState) TrickyJump();

            // Wait mode and death stop the per-frame effect switching.
            if (!isInWaitMode && !isDead)
            {
                SetSnowEmission(!InAir);
                SetTrails(InAir);
            }
        }

        void TrickyJump()
        {
            if (!trickyJump && InAir)
            {
                trickyJump = true;
                if (istrickGrabbingFxNotNull)
                    trickGrabbingFx.gameObject.SetActive(true);
                
                if (istrickGrabbedFxNotNull)
                    trickGrabbedFx.gameObject.SetActive(true);
            }
        }

        public void WaitMode()
        {
            SetSnowEmission(false);
            // A random start time keeps waiting racers out of sync.
            GetComponentInChildren<Animator>().Play("Wait", 0, Random.Range(0f, 1f));
            isInWaitMode = true;
        }

        public void Race()
        {
            GetComponentInChildren<Animator>().Play("Start", 0, 0f);
            isInWaitMode = false;
        }

        public void OnJump()
        {
            if (!InAir && !isDead)
            {
                InAir = true;
                trickyJump = false;
                // Clears any landing-impact layer weight left from a previous landing.
                GetComponentInChildren<Animator>().SetLayerWeight(1, 0);
                if (trickGrabbingFx != null) trickGrabbingFx.gameObject.SetActive(true);
                if (trickGrabbedFx != null) trickGrabbedFx.gameObject.SetActive(false);
            }
        }

        public void OnLand(float collisionForce)
        {
            if (InAir && !isDead)
            {
                if (trickyJump && OnTrickyJumpLanded != null)
                {
                    OnTrickyJumpLanded();
                }

                InAir = false;
                if (trickGrabbingFx != null) trickGrabbingFx.gameObject.SetActive(false);
                if (trickGrabbedFx != null) trickGrabbedFx.gameObject.SetActive(false);
                if (trickLandingFx != null && trickyJump)
                {
                    // Copies the template under its grandparent and leaves the template itself
                    // untouched.
                    var instance = Instantiate(trickLandingFx, trickLandingFx.transform.parent.parent);
                    instance.gameObject.SetActive(true);
                }
                trickyJump = false;
                TriggerLandingAnimation(collisionForce);
            }
        }
        void SetSnowEmission(bool isActive)
        {
            foreach (var p in trailParticles)
                p.enableEmission = isActive;
        }

        void SetTrails(bool active)
        {
            foreach (var t in trailRenderers)
            {
                t.gameObject.SetActive(active);
                t.enabled = active;
            }
        }

        void TriggerLandingAnimation(float collisionForce)
        {
            if (collisionForce < minCollisionForce) return;

            // A new landing cancels any fade still running.
            StopAllCoroutines();
            StartCoroutine(Land(collisionForce));
        }

        IEnumerator Land(float collisionForce)
        {
            // With minimum 0.2, maximum 10.2 and force 5.2 the ratio is 5/10 + 0.2 = 0.7. It then
            // drops by 1 per second, so it reaches zero in 0.7 seconds.
            var ratio = Mathf.Clamp01((collisionForce - minCollisionForce) / (maxCollisionForce - minCollisionForce) + minCollisionForce);
            GetComponentInChildren<Animator>().SetLayerWeight(1, ratio);
            while (ratio > 0)
            {
                ratio -= 1 * Time.deltaTime;
                GetComponentInChildren<Animator>().SetLayerWeight(1, ratio);
                yield return null;
            }
            GetComponentInChildren<Animator>().SetLayerWeight(1, 0);
        }

        public void OnDeath()
        {
            // The animator is switched off so the ragdoll is not posed; trails are forced on.
            GetComponentInChildren<Animator>().enabled = false;
            InAir = false;
            isDead = true;
            SetSnowEmission(false);
            SetTrails(true);
        }

        public void OnUpgrade()
        {
            GetComponentInChildren<Animator>().Play("Upgrade", 0, 0f);
        }

        public void Die()
        {
            // Hides all trick effects, unlike OnJump and OnLand, which also touch the landing
            // effect.
            if (trickGrabbingFx != null) trickGrabbingFx.gameObject.SetActive(false);
            if (trickGrabbedFx != null) trickGrabbedFx.gameObject.SetActive(false);
            if (trickLandingFx != null) trickLandingFx.gameObject.SetActive(false);
        }

        public void OnFellOnHead()
        {
            GetComponentInChildren<Animator>().Play("Fall");
        }
    }
}
