// Stand-in for the Unity engine (UnityEngine): plain physics. Sphere and box colliders (boxes as the axis-aligned box
// around their turned shape), rigidbodies that fall under gravity and stop on solid ground, trigger messages for
// overlapping pairs and raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal abstract bool Shape(out Vector3 center, out Vector3 extents);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Shape(out Vector3 c, out Vector3 extents)
        {
            var s = transform.lossyScale;
            var r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            c = transform.TransformPoint(center);
            extents = new Vector3(r, r, r);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Shape(out Vector3 c, out Vector3 extents)
        {
            var half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            var q = transform.rotation;
            var x = q * new Vector3(half.x, 0, 0);
            var y = q * new Vector3(0, half.y, 0);
            var z = q * new Vector3(0, 0, half.z);
            c = transform.TransformPoint(center);
            extents = new Vector3(
                Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return false;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 position { get { return transform.position; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform { get { var body = collider.attachedRigidbody; return body != null ? body.transform : collider.transform; } }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>A name not yet known gets the next free layer, as a project's settings would list it.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name the project does not define; this stub appends it as a
            // new layer instead, so every name gets an index.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            // Through NameToLayer an unknown name adds a bit here, where Unity leaves such names
            // out of the mask.
            foreach (var n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<long> touching = new HashSet<long>();

        internal static void Clear() { touching.Clear(); }

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.Objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    var col = c as Collider;
                    if (col != null && col.enabled) list.Add(col);
                }
            }
            return list;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca, ea, cb, eb;
            var sa = a.Shape(out ca, out ea);
            var sb = b.Shape(out cb, out eb);
            if (sa && sb) return (ca - cb).magnitude < ea.x + eb.x;
            if (sa || sb)
            {
                var sphere = sa ? ca : cb;
                var r = sa ? ea.x : eb.x;
                var box = sa ? cb : ca;
                var ext = sa ? eb : ea;
                var closest = new Vector3(Mathf.Clamp(sphere.x, box.x - ext.x, box.x + ext.x), Mathf.Clamp(sphere.y, box.y - ext.y, box.y + ext.y), Mathf.Clamp(sphere.z, box.z - ext.z, box.z + ext.z));
                return (closest - sphere).magnitude < r;
            }
            return Mathf.Abs(ca.x - cb.x) < ea.x + eb.x && Mathf.Abs(ca.y - cb.y) < ea.y + eb.y && Mathf.Abs(ca.z - cb.z) < ea.z + eb.z;
        }

        /// <summary>A body's solid collider that meets a solid collider without a body stops there.</summary>
        static bool Landed(GameObject go)
        {
            foreach (var own in go.GetComponentsInChildren<Collider>())
            {
                if (own.isTrigger) continue;
                foreach (var other in Colliders())
                {
                    if (!other.isTrigger && other.attachedRigidbody == null && Overlap(own, other)) return true;
                }
            }
            return false;
        }

        static void Send(Collider to, Collider other, string message)
        {
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            var body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Step(float dt)
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                var body = go.GetComponent<Rigidbody>();
                if (body == null || body.isKinematic || !go.activeInHierarchy) continue;
                body.velocity += gravity * dt;
                var move = body.velocity * dt;
                go.transform.position += move;
                // Only colliders without a rigidbody stop a body, and then the whole step is
                // undone and all velocity cleared; Unity also resolves contacts between bodies and
                // keeps sliding motion.
                if (Landed(go))
                {
                    go.transform.position -= move;
                    body.velocity = Vector3.zero;
                }
                var w = body.angularVelocity;
                if (w.magnitude > 0) go.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * go.transform.rotation;
            }

            var colliders = Colliders();
            var now = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    var ra = a.attachedRigidbody;
                    var rb = b.attachedRigidbody;
                    // Pairs are reported whether or not either collider is a trigger, unlike
                    // Unity, which sends collision messages for two solid colliders.
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || a.destroyed || b.destroyed || !Overlap(a, b)) continue;
                    var key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
                    now.Add(key);
                    if (!touching.Contains(key))
                    {
                        Send(a, b, "OnTriggerEnter");
                        Send(b, a, "OnTriggerEnter");
                    }
                    Send(a, b, "OnTriggerStay");
                    Send(b, a, "OnTriggerStay");
                }
            }
            // A pair that stops overlapping just drops out; no OnTriggerExit is sent, unlike
            // Unity.
            touching = now;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, -1); }

        /// <summary>
        /// The default mask of -1 includes the Ignore Raycast layer, which Unity's default mask
        /// leaves out.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = -1)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var col in Colliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Vector3 c, e;
                float t;
                // A ray starting inside a collider hits it at distance 0 here, while Unity does
                // not detect colliders that contain the ray's origin.
                if (col.Shape(out c, out e) ? HitSphere(origin, dir, c, e.x, out t) : HitBox(origin, dir, c, e, out t))
                {
                    if (t <= maxDistance) hits.Add(new RaycastHit { collider = col, distance = t });
                }
            }
            // Unity returns RaycastAll hits in no set order; this stub sorts them nearest first.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        static bool HitSphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            var m = o - c;
            var b = Vector3.Dot(m, d);
            var disc = b * b - (Vector3.Dot(m, m) - r * r);
            t = disc < 0 ? 0 : Mathf.Max(0, -b - Mathf.Sqrt(disc));
            return disc >= 0 && -b + Mathf.Sqrt(disc) >= 0;
        }

        static bool HitBox(Vector3 o, Vector3 d, Vector3 c, Vector3 e, out float t)
        {
            float near = 0, far = Mathf.Infinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = c[i] - e[i], hi = c[i] + e[i];
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo || o[i] > hi) { t = 0; return false; }
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            t = near;
            return near <= far;
        }
    }
}
