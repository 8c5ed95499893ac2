// Stand-in for the Unity engine's physics (Rigidbody, Collider, BoxCollider, SphereCollider, Physics, RaycastHit):
// Unity cannot be had here. A simple integrator moves rigidbodies at the fixed step, oriented boxes and spheres
// overlap for real, OnTriggerEnter is sent to both sides when a trigger pair first touches, and rays hit them
// (not the colliders they start in, as in Unity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime; }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        public void AddRelativeForce(float x, float y, float z) { AddRelativeForce(new Vector3(x, y, z)); }
        /// <summary>
        /// Unlike Unity, this stub ignores the position: the force only changes velocity and never
        /// adds the torque that Unity gives a force applied away from the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
        // Nearest point of this collider to p, in world space.
        internal virtual Vector3 Closest(Vector3 p) { return transform.position; }
        internal virtual float Radius { get { return 0; } }
        internal virtual bool RayHit(Vector3 o, Vector3 d, out float t) { t = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            for (int i = 0; i < 3; i++) l[i] = Math.Clamp(l[i], -size[i] / 2, size[i] / 2);
            return transform.TransformPoint(l);
        }
        internal override float Radius { get { return size.magnitude / 2; } }
        internal override bool RayHit(Vector3 o, Vector3 d, out float t)
        {
            Vector3 lo = transform.InverseTransformPoint(o);
            Vector3 ld = transform.InverseTransformPoint(o + d) - lo;
            float tmin = 0, tmax = float.MaxValue;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float h = size[i] / 2;
                if (Math.Abs(ld[i]) < 1e-9f) { if (lo[i] < -h || lo[i] > h) return false; continue; }
                float a = (-h - lo[i]) / ld[i], b = (h - lo[i]) / ld[i];
                tmin = Math.Max(tmin, Math.Min(a, b)); tmax = Math.Min(tmax, Math.Max(a, b));
                if (tmin > tmax) return false;
            }
            t = tmin;
            return tmin > 0;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = transform.position, d = p - c;
            return d.magnitude <= radius ? p : c + d.normalized * radius;
        }
        /// <summary>
        /// Unlike Unity, this stub never scales the sphere's radius by its transform. Unity
        /// multiplies it by the largest axis of the object's scale.
        /// </summary>
        internal override float Radius { get { return radius; } }
        internal override bool RayHit(Vector3 o, Vector3 d, out float t)
        {
            Vector3 c = transform.position, m = o - c;
            float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - radius * radius, disc = b * b - q;
            t = 0;
            if (q <= 0 || b > 0 || disc < 0) return false;
            t = Math.Max(0, -b - (float)Math.Sqrt(disc));
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider?.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static List<Collider> All()
        {
            return EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();
        }

        // Two shapes touch when the nearest points each finds of the other fall inside both.
        static bool Touch(Collider a, Collider b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position;
            if ((pa - pb).magnitude > a.Radius + b.Radius + 1e-3f) return false;
            Vector3 p = pb;
            for (int i = 0; i < 16; i++) p = b.Closest(a.Closest(p));
            return (a.Closest(p) - p).magnitude < 1e-2f;
        }

        internal static readonly Dictionary<Rigidbody, Vector3> lastPositions = new Dictionary<Rigidbody, Vector3>();

        internal static void Step(float dt)
        {
            var moved = new Dictionary<Rigidbody, Vector3>();
            foreach (GameObject g in EngineLoop.objects.ToList())
                if (g.activeInHierarchy)
                    foreach (Rigidbody r in g.components.OfType<Rigidbody>().Where(r => !r.destroyed))
                    {
                        if (!r.isKinematic)
                        {
                            if (r.useGravity) r.velocity += gravity * dt;
                            r.velocity *= Math.Max(0f, 1f - r.drag * dt);
                            r.transform.position += r.velocity * dt;
                        }
                        moved[r] = lastPositions.TryGetValue(r, out Vector3 last) ? last : r.transform.position;
                    }
            lastPositions.Clear();
            foreach (Rigidbody r in moved.Keys) lastPositions[r] = r.transform.position;
            List<Collider> all = All();
            Dictionary<Collider, Rigidbody> body = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = body[a], rb = body[b];
                    // In this stub, pairs without a trigger are skipped. Solid colliders never
                    // push bodies apart or send OnCollisionEnter, as they do in Unity, and
                    // OnTriggerStay and OnTriggerExit are never sent.
                    if (!(a.isTrigger || b.isTrigger) || ra == null && rb == null) continue;
                    if (ra != null && ra == rb || !Swept(a, b, ra, rb, moved)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    Trigger(a, b);
                    if (b.Live) Trigger(b, a);
                }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        // Fast bodies are tested along the way they came this step, so a shell cannot pass through a hull unseen.
        static bool Swept(Collider a, Collider b, Rigidbody ra, Rigidbody rb, Dictionary<Rigidbody, Vector3> moved)
        {
            Vector3 da = ra != null && moved.ContainsKey(ra) ? ra.transform.position - moved[ra] : Vector3.zero;
            Vector3 db = rb != null && moved.ContainsKey(rb) ? rb.transform.position - moved[rb] : Vector3.zero;
            float size = Math.Max(0.005f, Math.Min(a.Radius, b.Radius));
            int steps = Math.Min(50, 1 + (int)(Math.Max(da.magnitude, db.magnitude) / size));
            if (steps == 1) return Touch(a, b);
            Vector3 pa = ra?.transform.position ?? Vector3.zero, pb = rb?.transform.position ?? Vector3.zero;
            bool touching = false;
            for (int s = 1; s <= steps && !touching; s++)
            {
                float back = 1f - (float)s / steps;
                if (ra != null) ra.transform.position = pa - da * back;
                if (rb != null) rb.transform.position = pb - db * back;
                touching = Touch(a, b);
            }
            if (ra != null) ra.transform.position = pa;
            if (rb != null) rb.transform.position = pb;
            return touching;
        }

        // The collider's own object hears of the contact, and so does its rigidbody's object, as in Unity.
        static void Trigger(Collider self, Collider other)
        {
            self.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && self.Live)
                body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in All())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.RayHit(origin, d, out float t) && t <= best)
                {
                    best = t;
                    // In this stub the normal always points back along the ray. Unity gives the
                    // surface normal of the collider at the hit point.
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = -d };
                }
            return hitInfo.collider != null;
        }
    }
}
