// Stand-in for the Unity engine's physics (not the real engine, no physics library): each fixed step
// moves every non-kinematic Rigidbody by its velocity and the forces added to it, then checks
// axis-aligned boxes (rotation ignored). A solid contact pushes the body out, stops its motion into the
// surface and sends OnCollisionEnter/Exit to both objects' scripts, the normal pointing from the other
// collider to the receiver; a trigger sends OnTriggerEnter/Exit with the other collider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1f;
        public float maxAngularVelocity = 7f;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 pushed, spun;
        [NonSerialized] internal Vector3? movedTo;
        [NonSerialized] internal Quaternion? turnedTo;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => pushed += Change(force, mode, mass);
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => spun += Change(torque, mode, mass);
        public void MovePosition(Vector3 target) => movedTo = target;
        public void MoveRotation(Quaternion target) => turnedTo = target;
        /// <summary>
        /// Empty here; in Unity this recomputes the inertia tensor from the attached colliders.
        /// </summary>
        public void ResetInertiaTensor() { }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual (Vector3 min, Vector3 max) Box() => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (Vector3 min, Vector3 max) Box()
        {
            var scale = transform.lossyScale;
            var c = transform.position + Vector3.Scale(scale, center);
            var half = Vector3.Scale(new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)), size) * 0.5f;
            return (c - half, c + half);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public static class Physics
    {
        const float Touch = 0.01f;
        internal static Dictionary<(Collider self, Collider other), Vector3?> touching = new Dictionary<(Collider, Collider), Vector3?>();

        static Vector3 Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
        {
            var o = new Vector3();
            for (int i = 0; i < 3; i++) o[i] = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
            return o;
        }

        static bool Meets(Vector3 o) => o.x > -Touch && o.y > -Touch && o.z > -Touch;

        internal static void Step(float dt)
        {
            var live = Object.FindObjectsOfType<Component>();
            var bodies = live.OfType<Rigidbody>().ToList();
            var colliders = live.OfType<Collider>().Where(c => c.enabled).ToList();
            var before = new Dictionary<Rigidbody, Vector3>();
            foreach (var b in bodies)
            {
                if (b.movedTo.HasValue) b.position = b.movedTo.Value;
                if (b.turnedTo.HasValue) b.rotation = b.turnedTo.Value;
                if (!b.isKinematic)
                {
                    before[b] = b.position;
                    b.velocity += b.pushed;
                    // The angular velocity is not limited by maxAngularVelocity here, unlike
                    // Unity, which clamps it to that value.
                    b.angularVelocity += b.spun;
                    // No gravity is added here, unlike Unity, where a Rigidbody with useGravity,
                    // which is on by default, speeds up along Physics.gravity every step.
                    if (!b.movedTo.HasValue) b.position += b.velocity * dt;
                    if (!b.turnedTo.HasValue && b.angularVelocity.magnitude > 0)
                        b.rotation = Quaternion.Euler(b.angularVelocity * (Mathf.Rad2Deg * dt)) * b.rotation;
                }
                b.pushed = b.spun = Vector3.zero;
                b.movedTo = null;
                b.turnedTo = null;
            }

            var now = new Dictionary<(Collider, Collider), Vector3?>();
            foreach (var body in before.Keys)
                foreach (var self in colliders.Where(c => c.attachedRigidbody == body))
                    foreach (var other in colliders)
                    {
                        var otherBody = other.attachedRigidbody;
                        if (otherBody == body || now.ContainsKey((other, self))) continue;
                        var o = Overlap(self.Box(), other.Box());
                        if (!Meets(o)) continue;
                        if (self.isTrigger || other.isTrigger)
                        {
                            now[(self, other)] = null;
                            continue;
                        }
                        // The side the body came through: an axis on which the two were apart before the step.
                        var moved = body.position - before[body];
                        var was = Overlap((self.Box().min - moved, self.Box().max - moved), other.Box());
                        var axes = Enumerable.Range(0, 3).Where(i => was[i] <= Touch).ToList();
                        if (axes.Count == 0) axes = Enumerable.Range(0, 3).ToList();
                        int axis = axes.OrderBy(i => o[i]).First();
                        var (smin, smax) = self.Box();
                        var (omin, omax) = other.Box();
                        float side = smin[axis] + smax[axis] >= omin[axis] + omax[axis] ? 1f : -1f;
                        var normal = new Vector3();
                        normal[axis] = side;
                        if (o[axis] > 0) body.position += normal * o[axis];
                        var v = body.velocity;
                        if (v[axis] * side < 0) { v[axis] = 0; body.velocity = v; }
                        now[(self, other)] = normal;
                    }

            var old = touching;
            touching = now;
            foreach (var pair in now.Where(p => !old.ContainsKey(p.Key)).ToList())
                Send(pair.Key, pair.Value, "Enter");
            foreach (var pair in old.Where(p => !now.ContainsKey(p.Key) && p.Key.self && p.Key.other).ToList())
                Send(pair.Key, pair.Value, "Exit");
        }

        static void Send((Collider self, Collider other) pair, Vector3? normal, string phase)
        {
            if (normal.HasValue)
            {
                Message(pair.self, "OnCollision" + phase, Hit(pair.other, normal.Value));
                Message(pair.other, "OnCollision" + phase, Hit(pair.self, -normal.Value));
            }
            else
            {
                Message(pair.self, "OnTrigger" + phase, pair.other);
                Message(pair.other, "OnTrigger" + phase, pair.self);
            }
        }

        /// <summary>
        /// The contact point is the other collider's transform position, not the place where the
        /// surfaces touch as in Unity.
        /// </summary>
        static Collision Hit(Collider other, Vector3 normal) =>
            new Collision { collider = other, contacts = new[] { new ContactPoint { normal = normal, point = other.transform.position } } };

        static void Message(Collider to, string message, object arg)
        {
            if (!to) return;
            foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>())
                if (mb.awoken && !mb.destroyed) Engine.Send(mb, message, arg);
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0, ["UI"] = 5 };

        /// <summary>Each name gets one number; names the project never set up get the next free one.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new number in this stub, unlike Unity, which returns -1 for a
            // layer that is not defined.
            if (!layers.TryGetValue(layerName, out int n)) layers[layerName] = n = 8 + layers.Count - 2;
            return n;
        }
    }
}
