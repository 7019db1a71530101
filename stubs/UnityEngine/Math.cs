// Stand-in for the Unity engine, not the engine: the vector, rotation, colour and random number
// types that the game's scripts use, over System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        private Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal N.Vector3 Numerics
        {
            get { return new N.Vector3(x, y, z); }
        }

        public static Vector3 up
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        public float magnitude
        {
            get { return Numerics.Length(); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Numerics + b.Numerics);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Numerics - b.Numerics);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.Numerics * d);
        }

        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
        {
            var normal = planeNormal.Numerics;
            // A zero plane normal divides by zero and gives NaN here, where Unity gives the vector
            // back unchanged.
            return new Vector3(vector.Numerics - normal * N.Vector3.Dot(vector.Numerics, normal) / normal.LengthSquared());
        }

        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
        {
            return vector.magnitude > maxLength ? vector * (maxLength / vector.magnitude) : vector;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        private Quaternion(N.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(N.Quaternion.Identity); }
        }

        /// <summary>
        /// The rotation that turns +z to forward and +y toward upwards.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward, or one parallel to upwards, normalizes a zero vector and gives NaN
            // here; Unity gives the identity rotation for a zero forward.
            var f = N.Vector3.Normalize(forward.Numerics);
            var r = N.Vector3.Normalize(N.Vector3.Cross(upwards.Numerics, f));
            var u = N.Vector3.Cross(f, r);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
                r.X, r.Y, r.Z, 0f, u.X, u.Y, u.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f)));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            var from = new N.Quaternion(a.x, a.y, a.z, a.w);
            var to = new N.Quaternion(b.x, b.y, b.z, b.w);
            return new Quaternion(N.Quaternion.Lerp(from, to, Math.Clamp(t, 0f, 1f)));
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;

        public static float Sin(float f)
        {
            return MathF.Sin(f);
        }

        public static float Cos(float f)
        {
            return MathF.Cos(f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static float value
        {
            // Gives 0 up to but never 1, from NextDouble; Unity's Random.value can give 1 as well.
            get { return (float) generator.NextDouble(); }
        }

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// From minInclusive up to but not including maxExclusive; minInclusive when that is empty.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }
    }
}
