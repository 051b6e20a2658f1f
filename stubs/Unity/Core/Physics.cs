// Stand-in for the Unity engine (UnityEngine physics: Physics, Rigidbody, Collider, BoxCollider, SphereCollider, MeshCollider,
// Collision, ContactPoint, RaycastHit, LayerMask and the enums): plain. Each fixed step a Rigidbody integrates its forces,
// gravity and velocity; colliders are their axis-aligned boxes in world space; a dynamic body is pushed out of the colliders
// it overlaps; an overlap that begins sends OnTriggerEnter (either is a trigger) or OnCollisionEnter once, its end
// OnTriggerExit. Raycasts and sphere casts hit the boxes.
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct LayerMask
    {
        internal static readonly string[] names = BuiltInLayers();

        int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }

        // Unity's built-in layers; the host names the others (UnityHost.Host.SetLayer).
        internal static string[] BuiltInLayers()
        {
            var layers = new string[32];
            layers[0] = "Default";
            layers[1] = "TransparentFX";
            layers[2] = "Ignore Raycast";
            layers[4] = "Water";
            layers[5] = "UI";
            return layers;
        }
    }

    /// <summary>
    /// Only the point and the distance are filled in; Unity's hit also gives the collider, the
    /// surface normal, the transform and more.
    /// </summary>
    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal float m_Distance;

        public Vector3 point
        {
            get { return m_Point; }
        }

        public float distance
        {
            get { return m_Distance; }
        }
    }

    /// <summary>
    /// Only the point exists here; Unity's contact also carries the normal, the separation and both
    /// colliders.
    /// </summary>
    public struct ContactPoint
    {
        internal Vector3 m_Point;

        public Vector3 point
        {
            get { return m_Point; }
        }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts;

        // The other body's object, or the other collider's when it has no body.
        public GameObject gameObject
        {
            get
            {
                var body = m_Collider.attachedRigidbody;
                return body != null ? body.gameObject : m_Collider.gameObject;
            }
        }

        // The other's velocity less this one's.
        public Vector3 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }

        public ContactPoint[] contacts
        {
            get { return m_Contacts; }
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;
        [SerializeField] RigidbodyInterpolation m_Interpolate;
        internal Vector3 m_Velocity;
        internal Vector3 m_AngularVelocity;
        // Forces and impulses wait for the next physics step, as in Unity.
        internal Vector3 m_VelocityChange;
        internal Vector3 m_AngularVelocityChange;
        internal Vector3? m_MoveTo;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        /// <summary>
        /// The setting is only stored: nothing smooths the transform between physics steps as
        /// Unity's Interpolate and Extrapolate do.
        /// </summary>
        public RigidbodyInterpolation interpolation
        {
            get { return m_Interpolate; }
            set { m_Interpolate = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_VelocityChange += Change(force, mode);
        }

        // The body counts as a unit sphere of its mass: torque changes the angular velocity as force does the velocity.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            m_AngularVelocityChange += Change(torque, mode);
        }

        public void MovePosition(Vector3 position)
        {
            m_MoveTo = position;
        }

        Vector3 Change(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    return force * (Time.fixedDeltaTime / m_Mass);
                case ForceMode.Acceleration:
                    return force * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return force / m_Mass;
                default:
                    return force;
            }
        }

        internal void Integrate(float dt)
        {
            if (m_MoveTo.HasValue)
            {
                transform.position = m_MoveTo.Value;
                m_MoveTo = null;
            }
            if (m_IsKinematic)
            {
                m_VelocityChange = m_AngularVelocityChange = Vector3.zero;
                return;
            }
            var v = m_Velocity + m_VelocityChange;
            if (m_UseGravity)
                v += Physics.gravity * dt;
            m_Velocity = Freeze(v, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            m_AngularVelocity = Freeze(m_AngularVelocity + m_AngularVelocityChange, RigidbodyConstraints.FreezeRotationX,
                RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            m_VelocityChange = m_AngularVelocityChange = Vector3.zero;
            transform.position += m_Velocity * dt;
            // No drag or angular drag slows the body here; Unity also applies both, and its
            // angular drag is not zero by default.
            float turn = m_AngularVelocity.magnitude;
            if (turn > 0f)
                transform.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, m_AngularVelocity / turn) * transform.rotation;
        }

        Vector3 Freeze(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
        {
            return new Vector3((m_Constraints & x) != 0 ? 0f : v.x, (m_Constraints & y) != 0 ? 0f : v.y, (m_Constraints & z) != 0 ? 0f : v.z);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        // The body it moves with: on its object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // The world box around the local box, turned and scaled by the transform.
        public Bounds bounds
        {
            get
            {
                var local = LocalBox();
                Vector3 c = local.center, e = local.extents;
                var t = transform;
                Vector3 position = t.position, scale = t.lossyScale;
                Quaternion rotation = t.rotation;
                var result = new Bounds(position + rotation * Vector3.Scale(scale, c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    result.Encapsulate(position + rotation * Vector3.Scale(scale, corner));
                }
                return result;
            }
        }

        internal virtual Bounds LocalBox()
        {
            return new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds LocalBox()
        {
            return new Bounds(m_Center, m_Size);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Bounds LocalBox()
        {
            return new Bounds(m_Center, Vector3.one * (2f * m_Radius));
        }
    }

    // Its mesh is a box the host gives (UnityHost.Host.SetMeshBounds); a unit cube by default.
    public class MeshCollider : Collider
    {
        [SerializeField] internal Vector3 m_MeshCenter = Vector3.zero;
        [SerializeField] internal Vector3 m_MeshSize = Vector3.one;

        internal override Bounds LocalBox()
        {
            return new Bounds(m_MeshCenter, m_MeshSize);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly bool[,] ignored = new bool[32, 32];
        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        sealed class Contact
        {
            internal Collider a, b;
            internal bool trigger;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(ray, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // The nearest box (grown by the radius) the ray enters; boxes it starts in are not hit, as in Unity.
        static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            float best = maxDistance;
            foreach (var collider in Colliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && query == QueryTriggerInteraction.Ignore))
                    continue;
                var box = collider.bounds;
                // Growing the box by the radius on every axis keeps its corners square, so a
                // sphere cast can hit near a corner where Unity's rounded sweep would pass by.
                var grown = new Bounds(box.center, box.size + Vector3.one * (2f * radius));
                float distance;
                if (grown.Contains(ray.origin) || !grown.IntersectRay(ray, out distance) || distance > best)
                    continue;
                best = distance;
                hit = true;
                var centre = ray.origin + ray.direction * distance;
                hitInfo.m_Point = radius > 0f ? Clamp(centre, box) : centre;
                hitInfo.m_Distance = distance;
            }
            return hit;
        }

        static Vector3 Clamp(Vector3 p, Bounds box)
        {
            Vector3 lo = box.min, hi = box.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var c in Engine.components)
            {
                var collider = c as Collider;
                if (collider != null && !collider.m_Destroyed && collider.enabled && Engine.Runs(collider.gameObject))
                    list.Add(collider);
            }
            return list;
        }

        // One fixed step: bodies move, then overlaps are pushed apart and their messages sent.
        internal static void Simulate(float dt)
        {
            foreach (var c in Engine.components.ToArray())
            {
                var body = c as Rigidbody;
                if (body != null && !body.m_Destroyed && Engine.Runs(body.gameObject))
                    body.Integrate(dt);
            }
            var colliders = Colliders();
            int count = colliders.Count;
            var bodies = new Rigidbody[count];
            var boxes = new Bounds[count];
            for (int i = 0; i < count; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                boxes[i] = colliders[i].bounds;
            }
            var now = new Dictionary<long, Contact>();
            var messages = new List<Action>();
            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ReferenceEquals(ra, rb) || ignored[a.gameObject.layer, b.gameObject.layer] || !Touch(boxes[i], boxes[j]))
                        continue;
                    // Afresh, as pushes earlier in this step may have moved them.
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (!Touch(ba, bb))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynamicA = ra != null && !ra.isKinematic, dynamicB = rb != null && !rb.isKinematic;
                    if (!trigger && !dynamicA && !dynamicB)
                        continue;
                    long key = Key(a, b);
                    now[key] = new Contact { a = a, b = b, trigger = trigger };
                    if (trigger)
                    {
                        if (!contacts.ContainsKey(key))
                        {
                            messages.Add(() => Send(a, "OnTriggerEnter", b));
                            messages.Add(() => Send(b, "OnTriggerEnter", a));
                        }
                        continue;
                    }
                    Vector3 va = ra == null ? Vector3.zero : ra.velocity, vb = rb == null ? Vector3.zero : rb.velocity;
                    Separate(ba, bb, dynamicA ? ra : null, dynamicB ? rb : null);
                    if (!contacts.ContainsKey(key))
                    {
                        // A single contact point is reported, at the middle of the overlap of the
                        // two boxes; Unity reports where the shapes actually touch, often at
                        // several points.
                        var point = new Vector3(Mid(ba.min.x, bb.min.x, ba.max.x, bb.max.x), Mid(ba.min.y, bb.min.y, ba.max.y, bb.max.y),
                            Mid(ba.min.z, bb.min.z, ba.max.z, bb.max.z));
                        var forA = new Collision
                        {
                            m_Collider = b, m_RelativeVelocity = vb - va,
                            m_Contacts = new[] { new ContactPoint { m_Point = point } }
                        };
                        var forB = new Collision
                        {
                            m_Collider = a, m_RelativeVelocity = va - vb,
                            m_Contacts = new[] { new ContactPoint { m_Point = point } }
                        };
                        messages.Add(() => Send(a, "OnCollisionEnter", forA));
                        messages.Add(() => Send(b, "OnCollisionEnter", forB));
                    }
                }
            }
            // Only trigger contacts send an exit message. Unity also sends OnCollisionExit when a
            // collision ends, and OnTriggerStay and OnCollisionStay each step, none of which are
            // sent here.
            foreach (var entry in contacts)
            {
                var contact = entry.Value;
                if (contact.trigger && !now.ContainsKey(entry.Key) && contact.a && contact.b)
                {
                    messages.Add(() => Send(contact.a, "OnTriggerExit", contact.b));
                    messages.Add(() => Send(contact.b, "OnTriggerExit", contact.a));
                }
            }
            contacts = now;
            foreach (var message in messages)
                message();
        }

        static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        static float Mid(float loA, float loB, float hiA, float hiB)
        {
            return (Math.Max(loA, loB) + Math.Min(hiA, hiB)) * 0.5f;
        }

        // Overlapping or within a hair's breadth (so a body resting on another stays in contact).
        static bool Touch(Bounds a, Bounds b)
        {
            const float skin = 0.01f;
            Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
            return alo.x <= bhi.x + skin && ahi.x >= blo.x - skin && alo.y <= bhi.y + skin && ahi.y >= blo.y - skin &&
                   alo.z <= bhi.z + skin && ahi.z >= blo.z - skin;
        }

        // Pushes the dynamic bodies apart along the axis of least overlap and takes away their speed into each other.
        static void Separate(Bounds a, Bounds b, Rigidbody ra, Rigidbody rb)
        {
            float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
            float oy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
            float oz = Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z);
            Vector3 normal;
            float depth;
            if (oy <= ox && oy <= oz)
            {
                normal = new Vector3(0f, a.center.y >= b.center.y ? 1f : -1f, 0f);
                depth = oy;
            }
            else if (ox <= oz)
            {
                normal = new Vector3(a.center.x >= b.center.x ? 1f : -1f, 0f, 0f);
                depth = ox;
            }
            else
            {
                normal = new Vector3(0f, 0f, a.center.z >= b.center.z ? 1f : -1f);
                depth = oz;
            }
            if (depth <= 0f)
                return;
            // Two dynamic bodies share the push half and half whatever their masses, while Unity's
            // solver moves the lighter body more.
            float shareA = ra == null ? 0f : rb == null ? 1f : 0.5f;
            Push(ra, normal, depth * shareA);
            Push(rb, -normal, depth * (1f - shareA));
        }

        static void Push(Rigidbody body, Vector3 normal, float depth)
        {
            if (body == null)
                return;
            body.transform.position += normal * depth;
            // Only the speed into the contact is taken away, so bodies slide with no friction and
            // never bounce; Unity's default material has friction.
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
                body.velocity -= normal * into;
        }

        // Physics messages go to the collider's object and to its body's, enabled behaviours or not, as in Unity.
        static void Send(Collider collider, string message, object argument)
        {
            if (!collider)
                return;
            Engine.SendToRunning(collider.gameObject, message, argument, true);
            var body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject)
                Engine.SendToRunning(body.gameObject, message, argument, true);
        }

        internal static void Reset()
        {
            Array.Clear(ignored, 0, ignored.Length);
            contacts = new Dictionary<long, Contact>();
            gravity = new Vector3(0f, -9.81f, 0f);
            LayerMask.BuiltInLayers().CopyTo(LayerMask.names, 0);
        }
    }
}
