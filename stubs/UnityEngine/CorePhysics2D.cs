// Stand-in for the Unity engine: plain 2D overlap of box and circle colliders (triggers, raycasts, box casts, mouse clicks). No forces.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset = Vector2.zero;
        [SerializeField] private bool m_IsTrigger;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center
        {
            get
            {
                Vector3 p = transform.TransformPoint(new Vector3(m_Offset.x, m_Offset.y, 0f));
                return new Vector2(p.x, p.y);
            }
        }

        internal Vector2 Scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal bool Live { get { return !isDestroyed && enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal Vector2 HalfExtents
        {
            get
            {
                Vector2 s = Scale;
                return new Vector2(m_Size.x * s.x * 0.5f, m_Size.y * s.y * 0.5f);
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal float WorldRadius
        {
            get
            {
                Vector2 s = Scale;
                return m_Radius * Mathf.Max(s.x, s.y);
            }
        }
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>Keeps what is set; no forces act.</summary>
    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private float m_GravityScale = 1f;

        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        /// <summary>
        /// The velocity is only stored and Step never reads it; Unity's physics step moves a
        /// dynamic body by its velocity.
        /// </summary>
        public Vector2 velocity { get; set; }
        public bool isKinematic { get { return m_BodyType == RigidbodyType2D.Kinematic; } set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }

        /// <summary>
        /// Empty body, so the force is dropped; Unity adds it to the body's velocity, over the step
        /// for Force or at once for Impulse.
        /// </summary>
        public void AddForce(Vector2 force)
        {
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
        }

        public void AddTorque(float torque)
        {
        }

        public void AddTorque(float torque, ForceMode2D mode)
        {
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers = true;

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly HashSet<long> touching = new HashSet<long>();
        private static readonly HashSet<int> ignoredLayerPairs = new HashSet<int>();

        /// <summary>The project's layer collision matrix: pairs of layers that never touch (no trigger messages).</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2);
            if (ignore)
            {
                ignoredLayerPairs.Add(key);
            }
            else
            {
                ignoredLayerPairs.Remove(key);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayerPairs.Contains(Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2));
        }
        private static readonly Dictionary<int, Collider2D> byId = new Dictionary<int, Collider2D>();

        private static List<Collider2D> LiveColliders()
        {
            return colliders.FindAll(c => c.Live);
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        /// <summary>
        /// Boxes are tested axis-aligned, so a rotated transform does not turn them; Unity's box
        /// colliders turn with the transform.
        /// </summary>
        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ca = a.Center;
            Vector2 cb = b.Center;
            if (a is CircleCollider2D ac && b is CircleCollider2D bc)
            {
                float r = ac.WorldRadius + bc.WorldRadius;
                return (ca - cb).sqrMagnitude <= r * r;
            }
            if (a is BoxCollider2D ab && b is BoxCollider2D bb)
            {
                Vector2 ha = ab.HalfExtents;
                Vector2 hb = bb.HalfExtents;
                return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y;
            }
            BoxCollider2D box = a as BoxCollider2D ?? b as BoxCollider2D;
            CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
            if (box == null || circle == null)
            {
                return false;
            }
            Vector2 bcn = box.Center;
            Vector2 h = box.HalfExtents;
            Vector2 cc = circle.Center;
            Vector2 closest = new Vector2(Mathf.Clamp(cc.x, bcn.x - h.x, bcn.x + h.x), Mathf.Clamp(cc.y, bcn.y - h.y, bcn.y + h.y));
            float radius = circle.WorldRadius;
            return (cc - closest).sqrMagnitude <= radius * radius;
        }

        private static bool Contains(Collider2D c, Vector2 p)
        {
            Vector2 center = c.Center;
            if (c is CircleCollider2D circle)
            {
                float r = circle.WorldRadius;
                return (p - center).sqrMagnitude <= r * r;
            }
            Vector2 h = ((BoxCollider2D)c).HalfExtents;
            return Mathf.Abs(p.x - center.x) <= h.x && Mathf.Abs(p.y - center.y) <= h.y;
        }

        /// <summary>One fixed step: trigger messages for pairs with a trigger and a rigidbody, as in Unity.</summary>
        internal static void Step()
        {
            List<Collider2D> live = LiveColliders();
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            List<KeyValuePair<Collider2D, Collider2D>> stayed = new List<KeyValuePair<Collider2D, Collider2D>>();
            Dictionary<Collider2D, Rigidbody2D> bodies = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in live)
            {
                bodies[c] = c.attachedRigidbody;
                byId[c.GetInstanceID()] = c;
            }
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i];
                    Collider2D b = live[j];
                    // Pairs with no trigger are skipped, so solid colliders pass through each
                    // other and no OnCollisionEnter2D, OnCollisionStay2D or OnCollisionExit2D is
                    // sent; Unity separates such bodies and sends those collision messages.
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    Rigidbody2D ra = bodies[a];
                    Rigidbody2D rb = bodies[b];
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
                    {
                        continue;
                    }
                    if (!Overlap(a, b))
                    {
                        continue;
                    }
                    long key = Key(a, b);
                    now.Add(key);
                    (touching.Contains(key) ? stayed : entered).Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            List<KeyValuePair<Collider2D, Collider2D>> exited = new List<KeyValuePair<Collider2D, Collider2D>>();
            foreach (long key in touching)
            {
                if (!now.Contains(key) && byId.TryGetValue((int)(key >> 32), out Collider2D a) && byId.TryGetValue((int)(key & 0xffffffff), out Collider2D b))
                {
                    exited.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            touching.Clear();
            touching.UnionWith(now);
            Send(entered, "OnTriggerEnter2D");
            Send(stayed, "OnTriggerStay2D");
            Send(exited, "OnTriggerExit2D");
        }

        private static void Send(List<KeyValuePair<Collider2D, Collider2D>> pairs, string message)
        {
            foreach (KeyValuePair<Collider2D, Collider2D> pair in pairs)
            {
                SendTo(pair.Key, pair.Value, message);
                SendTo(pair.Value, pair.Key, message);
            }
        }

        private static void SendTo(Collider2D self, Collider2D other, string message)
        {
            if (self.isDestroyed || self.gameObject == null || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.components.ToArray())
                {
                    // Disabled MonoBehaviours are skipped; Unity sends trigger messages to
                    // disabled behaviours too.
                    if (c is MonoBehaviour mb && !mb.isDestroyed && mb.enabled && go.activeInHierarchy)
                    {
                        Engine.SendMessage(mb, message, other);
                    }
                }
            }
        }

        internal static void Forget(Component c)
        {
            if (c is Collider2D col)
            {
                int id = col.GetInstanceID();
                touching.RemoveWhere(k => (int)(k >> 32) == id || (int)(k & 0xffffffff) == id);
                byId.Remove(id);
            }
        }

        internal static void Reset()
        {
            touching.Clear();
            byId.Clear();
        }

        /// <summary>On a mouse-button-down frame, OnMouseDown goes to the collider under the mouse.</summary>
        internal static void MouseEvents()
        {
            // The click goes to the first live collider in list order that contains the point,
            // with no layer check. Unity orders colliders by depth and never calls OnMouseDown on
            // objects in the Ignore Raycast layer.
            if (!Input.GetMouseButtonDown(0) || Camera.main == null)
            {
                return;
            }
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            foreach (Collider2D c in LiveColliders())
            {
                if (Contains(c, new Vector2(world.x, world.y)))
                {
                    foreach (Component comp in c.gameObject.components.ToArray())
                    {
                        if (comp is MonoBehaviour mb && mb.enabled)
                        {
                            Engine.SendMessage(mb, "OnMouseDown");
                        }
                    }
                    return;
                }
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask);
        }

        /// <summary>
        /// angle is never read, so the box is swept unrotated; Unity rotates the box by angle
        /// degrees.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction)
        {
            return Cast(origin, size * 0.5f, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance)
        {
            return Cast(origin, size * 0.5f, direction, distance, DefaultRaycastLayers);
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, size * 0.5f, direction, distance, layerMask);
        }

        /// <summary>Sweeps a box of the given half size (zero for a ray) and returns the nearest hit.</summary>
        private static RaycastHit2D Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers))
                {
                    continue;
                }
                Vector2 center = c.Center;
                Vector2 normal;
                float t;
                if (c is CircleCollider2D circle && half == Vector2.zero)
                {
                    if (!RayCircle(origin, dir, center, circle.WorldRadius, out t, out normal))
                    {
                        continue;
                    }
                }
                else
                {
                    // In a box cast, a circle collider is swept as a square whose half size is its
                    // radius. It can therefore report hits near the square's corners that miss the
                    // circle, while Unity tests the true circle shape.
                    Vector2 h = c is BoxCollider2D box ? box.HalfExtents : Vector2.one * ((CircleCollider2D)c).WorldRadius;
                    if (!RayBox(origin, dir, center, h + half, out t, out normal))
                    {
                        continue;
                    }
                }
                if (t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t };
                }
            }
            return best;
        }

        private static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t, out Vector2 normal)
        {
            Vector2 m = o - c;
            normal = Vector2.zero;
            t = 0f;
            if (m.sqrMagnitude <= r * r)
            {
                return true;
            }
            float b = m.x * d.x + m.y * d.y;
            float cc = m.sqrMagnitude - r * r;
            float disc = b * b - cc;
            if (b > 0f || disc < 0f)
            {
                return false;
            }
            t = -b - Mathf.Sqrt(disc);
            normal = (o + d * t - c).normalized;
            return true;
        }

        private static bool RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h, out float t, out Vector2 normal)
        {
            normal = Vector2.zero;
            t = 0f;
            Vector2 min = c - h;
            Vector2 max = c + h;
            if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y)
            {
                return true;
            }
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y;
                float da = axis == 0 ? d.x : d.y;
                float mn = axis == 0 ? min.x : min.y;
                float mx = axis == 0 ? max.x : max.y;
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < mn || oa > mx)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (mn - oa) / da;
                float t2 = (mx - oa) / da;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    n = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign);
                }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (tmin < 0f)
            {
                return false;
            }
            t = tmin;
            normal = n;
            return true;
        }
    }
}
