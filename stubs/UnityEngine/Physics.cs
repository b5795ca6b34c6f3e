// A stand-in for the Unity engine, written for this project: plain physics. Bodies move by their
// velocity with gravity; a collider is the box of its object's world scale around its position;
// boxes that touch overlap, which starts trigger and collision messages; a moving body is pushed
// out of static ones and apart from other moving ones, and slows by friction where it rests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += force / mass * (mode == ForceMode.Force ? Engine.frameTime : 1);
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

        /// <summary>
        /// Pushes away from the point (lowered by upwardsModifier for the direction), fading to
        /// nothing at the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode = ForceMode.Force)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (distance < explosionRadius)
            {
                Vector3 away = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
                AddForce(away * explosionForce * (1 - distance / explosionRadius), mode);
            }
        }
    }

    public class Collider : Component
    {
        static int count;
        internal readonly int id = ++count;
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        internal bool live => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class Collision
    {
        public Rigidbody rigidbody;
        public GameObject gameObject;
    }

    public static class Physics
    {
        /// <summary>
        /// Fixed in this stub, while Unity lets Physics.gravity be set.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float touch = 1e-3f, friction = 0.6f;
        internal static Dictionary<(int, int), (Collider, Collider, bool trigger)> contacts = new Dictionary<(int, int), (Collider, Collider, bool)>();

        static IEnumerable<T> All<T>() where T : Component => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => !c.destroyed);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return All<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).Select(c => new Box(c, false)).Where(b => Vector3.Distance(position, Clamp(position, b.min, b.max)) <= radius).Select(b => b.collider).ToArray();
        }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max) => new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));

        static bool Dynamic(Rigidbody body) => body != null && !body.isKinematic;

        internal static void Simulate(float step)
        {
            foreach (Rigidbody body in All<Rigidbody>().Where(Dynamic).ToList())
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * step;
                }
                body.transform.position += body.velocity * step;
            }

            var boxes = All<Collider>().Where(c => c.enabled).Select(c => new Box(c)).ToList();
            var walls = boxes.Where(w => !w.collider.isTrigger && !Dynamic(w.body)).ToList();
            var solids = boxes.Where(c => !c.collider.isTrigger && Dynamic(c.body)).ToList();
            var resting = new HashSet<Rigidbody>();
            for (int i = 0; i < solids.Count; i++)
            {
                for (int j = i + 1; j < solids.Count; j++)
                {
                    if (solids[i].body != solids[j].body)
                    {
                        Separate(solids[i], solids[j], resting);
                    }
                }
            }
            foreach (Box c in solids)
            {
                foreach (Box wall in walls)
                {
                    Separate(c, wall, resting);
                }
            }
            foreach (Rigidbody body in resting)
            {
                Vector3 v = body.velocity;
                float speed = (float)Math.Sqrt(v.x * v.x + v.z * v.z), slowed = Math.Max(0, speed - friction * -gravity.y * step);
                if (speed > 0)
                {
                    body.velocity = new Vector3(v.x * slowed / speed, v.y, v.z * slowed / speed);
                }
            }

            var now = new Dictionary<(int, int), (Collider, Collider, bool trigger)>();
            var movers = boxes.Where(c => c.collider.isTrigger || Dynamic(c.body)).ToList();
            foreach (Box a in movers)
            {
                foreach (Box b in boxes)
                {
                    var key = (Math.Min(a.collider.id, b.collider.id), Math.Max(a.collider.id, b.collider.id));
                    if (a != b && Reported(a, b) && Touch(a, b, touch) && !now.ContainsKey(key))
                    {
                        now[key] = (a.collider, b.collider, a.collider.isTrigger || b.collider.isTrigger);
                    }
                }
            }
            foreach (var pair in now)
            {
                (Collider a, Collider b, bool trigger) = pair.Value;
                // Solid contacts only ever get OnCollisionEnter here. Unity also sends
                // OnCollisionStay while they touch and OnCollisionExit when they part.
                if (!contacts.TryGetValue(pair.Key, out var before) || trigger && !before.trigger)
                {
                    Contact(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                }
                else if (trigger)
                {
                    Contact(a, b, "OnTriggerStay");
                }
            }
            foreach (var pair in contacts.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                (Collider a, Collider b, bool trigger) = pair.Value;
                if (trigger && a.live && b.live)
                {
                    Contact(a, b, "OnTriggerExit");
                }
            }
            contacts = now;
        }

        /// <summary>
        /// A collider's box for one step, with the body it belongs to.
        /// </summary>
        class Box
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min, max;

            public Box(Collider c, bool withBody = true)
            {
                collider = c;
                body = withBody ? c.attachedRigidbody : null;
                Measure();
            }

            public void Measure()
            {
                Vector3 s = collider.transform.lossyScale, p = collider.transform.position;
                Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
                min = p - half;
                max = p + half;
            }
        }

        /// <summary>
        /// Contacts of different bodies that Unity would report: a trigger with a body on either
        /// side, or solids where one body moves.
        /// </summary>
        static bool Reported(Box a, Box b)
        {
            if (a.body != null && a.body == b.body)
            {
                return false;
            }
            return a.collider.isTrigger || b.collider.isTrigger ? a.body != null || b.body != null : Dynamic(a.body) || Dynamic(b.body);
        }

        static bool Touch(Box a, Box b, float margin)
        {
            return a.min.x <= b.max.x + margin && b.min.x <= a.max.x + margin && a.min.y <= b.max.y + margin && b.min.y <= a.max.y + margin && a.min.z <= b.max.z + margin && b.min.z <= a.max.z + margin;
        }

        /// <summary>
        /// Pushes a body out of a wall, or two bodies apart by their shares of mass, along the
        /// shortest axis; a wall stops the body on that axis, two bodies that close take their
        /// mass-weighted mean speed on it. A body pushed up rests on the other.
        /// </summary>
        static void Separate(Box c, Box other, HashSet<Rigidbody> resting)
        {
            if (!Touch(c, other, -1e-5f))
            {
                return;
            }
            float[] depth = { Math.Min(c.max.x - other.min.x, other.max.x - c.min.x), Math.Min(c.max.y - other.min.y, other.max.y - c.min.y), Math.Min(c.max.z - other.min.z, other.max.z - c.min.z) };
            int axis = Array.IndexOf(depth, depth.Min());
            Vector3 move = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
            move *= Vector3.Dot(c.min + c.max - other.min - other.max, move) >= 0 ? 1 : -1;
            bool wall = !Dynamic(other.body);
            float share = wall ? 1 : other.body.mass / (c.body.mass + other.body.mass);
            float speed = Vector3.Dot(c.body.velocity, move), otherSpeed = wall ? 0 : Vector3.Dot(other.body.velocity, move);
            c.body.transform.position += move * depth[axis] * share;
            c.Measure();
            if (wall || speed < otherSpeed)
            {
                float mean = speed * (1 - share) + otherSpeed * share;
                c.body.velocity += move * (mean - speed);
                if (!wall)
                {
                    other.body.velocity += move * (mean - otherSpeed);
                }
            }
            if (!wall)
            {
                other.body.transform.position -= move * depth[axis] * (1 - share);
                other.Measure();
            }
            if (axis == 1 && (move.y > 0 || !wall))
            {
                resting.Add(move.y > 0 ? c.body : other.body);
            }
        }

        static void Contact(Collider a, Collider b, string message)
        {
            Tell(a, b, message);
            Tell(b, a, message);
        }

        /// <summary>
        /// The message goes to the collider's object, and to its body's object where that is
        /// another.
        /// </summary>
        static void Tell(Collider self, Collider other, string message)
        {
            Rigidbody body = other.attachedRigidbody;
            object argument = message == "OnCollisionEnter" ? new Collision { rigidbody = body, gameObject = body != null ? body.gameObject : other.gameObject } : other;
            Engine.Send(self.gameObject, message, argument);
            Rigidbody own = self.attachedRigidbody;
            if (own != null && own.gameObject != self.gameObject)
            {
                Engine.Send(own.gameObject, message, argument);
            }
        }
    }
}
