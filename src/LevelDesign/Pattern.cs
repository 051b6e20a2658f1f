/*
 * Represents one track segment whose entry and exit points let LevelBuilder chain segments end to
 * start. Each point comes from a manual Transform when one is assigned, otherwise from the world
 * bounds of the first child MeshCollider.
 */
using Entities.LevelDesign;
using UnityEngine;

namespace LevelDesign {
    [SelectionBase]
    public class Pattern : MonoBehaviour {
        public Difficulty Difficulty;
        [SerializeField] private Transform manualStartPoint, manualEndPoint;
        /// <summary>
        /// Looked up on every access; every default point and gizmo reads it afresh.
        /// </summary>
        private Bounds Bounds => GetComponentInChildren<MeshCollider>().bounds;

        public Vector3 GetStartPoint() {
            if (manualStartPoint != null)
                return manualStartPoint.position;
            var position = Bounds.center;
            // Default entry: horizontal centre, top of the bounds, front edge (lowest z), so the
            // track runs downhill toward +z.
            return new Vector3(position.x, Bounds.max.y, Bounds.min.z);
        }

        public Vector3 GetEndPoint() {
            if (manualEndPoint != null)
                return manualEndPoint.position;
            var position = Bounds.center;
            // Default exit: horizontal centre, bottom of the bounds, back edge (highest z).
            return new Vector3(position.x, Bounds.min.y, Bounds.max.z);
        }

        public void SetStartPoint(Vector3 point) {
            var difference = GetStartPoint() - transform.position;
            // Moves the pattern so that its computed start lands on point. An unrotated instance
            // at the origin with its start at (0,5,-20) and a target of (0,-30,100) moves to
            // (0,-35,120).
            transform.position = point - difference;
        }

        private void OnDrawGizmos() {
            Gizmos.color = new Color(0, 0, 1, 0.25f);
            Gizmos.DrawSphere(GetStartPoint(), 10);

            Gizmos.color = new Color(1, 0, 0, 0.25f);
            Gizmos.DrawSphere(GetEndPoint(), 10);
        }
    }
}
