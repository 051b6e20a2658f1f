/*
 * Detects head impacts. When the trigger touches a layer in killedBy, it plays the fail effect and
 * calls OnFellOnHead on the parent Snowboarder.
 */
using UnityEngine;
using AlreNor.Services.DevTools.EventListener;

namespace Gameplay.Player
{
    [RequireComponent(typeof(Collider))]
    public class Head : MonoBehaviour
    {
        [SerializeField]
        private LayerMask killedBy;

        [SerializeField]
        private ParticleSystem failFx;

        private void OnTriggerEnter(Collider other)
        {
            var otherLayer = other.gameObject.layer;

            // OR-ing in the layer's bit leaves the mask unchanged only when that layer is already
            // in killedBy.
            if (killedBy == (killedBy|1<<otherLayer))
            {
                failFx.gameObject.SetActive(true);
                failFx.Play();
                GetComponentInParent<Snowboarder>().OnFellOnHead();
            }
        }
    }
}
