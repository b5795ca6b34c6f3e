// A stand-in for the Unity engine, written for this project: vectors, rotations and the small
// maths helpers that the game's scripts call. Rotations hand on to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>
        /// Turns the direction of current toward target by at most maxRadiansDelta, and its length
        /// toward target's by at most maxMagnitudeDelta; with a zero vector on either side it moves
        /// straight toward target by at most maxMagnitudeDelta.
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float from = current.magnitude, to = target.magnitude;
            float length = from + Math.Clamp(to - from, -maxMagnitudeDelta, maxMagnitudeDelta);
            if (from < 1e-5f || to < 1e-5f)
            {
                Vector3 way = target - current;
                return way.magnitude <= maxMagnitudeDelta ? target : current + way.normalized * maxMagnitudeDelta;
            }
            Vector3 a = current / from, b = target / to;
            float angle = (float)Math.Acos(Math.Clamp(Dot(a, b), -1f, 1f));
            if (angle <= maxRadiansDelta)
            {
                return b * length;
            }
            Vector3 axis = Cross(a, b);
            if (axis.magnitude < 1e-5f)
            {
                axis = Math.Abs(a.y) < 0.99f ? Cross(Cross(a, up), a) : Cross(a, right);
            }
            return Quaternion.AngleAxis(maxRadiansDelta * Mathf.Rad2Deg, axis) * a * length;
        }

        internal N.Vector3 N => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        internal N.Quaternion q;

        internal Quaternion(N.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        public static Quaternion AngleAxis(float degrees, Vector3 axis) => new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.N), degrees * Mathf.Deg2Rad));

        /// <summary>
        /// Unity's order: z degrees about z, then x about x, then y about y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.magnitude < 1e-5f)
            {
                return identity;
            }
            Vector3 f = forward.normalized;
            return Euler((float)-Math.Asin(Math.Clamp(f.y, -1f, 1f)) * Mathf.Rad2Deg, (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
        }

        public static Quaternion Inverse(Quaternion r) => new Quaternion(N.Quaternion.Inverse(r.q));

        public Vector3 eulerAngles
        {
            get
            {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                double ex = Math.Asin(Math.Clamp(-2 * (y * z - w * x), -1f, 1f));
                double ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                double ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                return new Vector3(Mathf.Repeat((float)ex * Mathf.Rad2Deg, 360), Mathf.Repeat((float)ey * Mathf.Rad2Deg, 360), Mathf.Repeat((float)ez * Mathf.Rad2Deg, 360));
            }
        }

        /// <summary>
        /// Each product is normalized here, which Unity's quaternion multiplication does not do; a
        /// non-unit operand therefore gives a different result than in Unity.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(N.Quaternion.Normalize(a.q * b.q));
        public static Vector3 operator *(Quaternion r, Vector3 v) => Vector3.From(N.Vector3.Transform(v.N, r.q));
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Abs(float f) => Math.Abs(f);

        public static float Repeat(float t, float length) => t - (float)Math.Floor(t / length) * length;

        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat(b - a, 360);
            if (delta > 180)
            {
                delta -= 360;
            }
            return a + delta * Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with a fixed value, and reseeded the same way by Engine.Reset, so each run draws
        /// the same numbers. Unity seeds its generator differently each run unless Random.InitState
        /// is called.
        /// </summary>
        internal static System.Random generator = new System.Random(0);

        /// <summary>
        /// Max exclusive, as Unity's integer Range.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);

        /// <summary>
        /// The result always stays below max, since NextDouble is under 1. Unity's float Range can
        /// return max itself.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}
