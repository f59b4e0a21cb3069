// Stand-in for the Unity engine's maths types (UnityEngine): Vector2, Vector3, Quaternion, Mathf, Color, Random, Rect, Ray.
using SM = System.Math;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static readonly Vector2 zero = new Vector2(0, 0), one = new Vector2(1, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y)); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static readonly Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1), up = new Vector3(0, 1, 0),
            down = new Vector3(0, -1, 0), right = new Vector3(1, 0, 0), forward = new Vector3(0, 0, 1);
        public float this[int i]
        {
            // Any index other than 0 or 1 gives z here, and there is no setter. Unity throws
            // IndexOutOfRangeException for an index outside 0 to 2, and it also lets components be
            // set by index.
            get { return i == 0 ? x : i == 1 ? y : z; }
        }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            if (axis.sqrMagnitude == 0) return identity;
            axis = axis.normalized;
            double h = angle * SM.PI / 360;
            float s = (float)SM.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)SM.Cos(h));
        }
        /// <summary>Degrees; about Z first, then X, then Y.</summary>
        public static Quaternion Euler(float x, float y, float z) { return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward); }
        public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
            if (f == Vector3.zero) return identity;
            if (r.sqrMagnitude == 0) r = Vector3.right;
            Vector3 u = Vector3.Cross(f, r);
            return Euler(Angles(r.x, f.x, r.y, u.y, f.y, r.z, f.z));
        }
        // Euler angles of the rotation matrix (columns right, up, forward) R = Ry * Rx * Rz.
        static Vector3 Angles(double m00, double m02, double m10, double m11, double m12, double m20, double m22)
        {
            double cx = SM.Sqrt(m02 * m02 + m22 * m22);
            if (cx > 1e-9) return new Vector3(Deg(SM.Atan2(-m12, cx)), Deg(SM.Atan2(m02, m22)), Deg(SM.Atan2(m10, m11)));
            return new Vector3(m12 < 0 ? 90 : 270, Deg(SM.Atan2(-m20, m00)), 0);
        }
        static float Deg(double rad) { float f = (float)((rad * 180 / SM.PI % 360 + 360) % 360); return f >= 360 ? 0 : f; }
        public Vector3 eulerAngles
        {
            get
            {
                double X = x, Y = y, Z = z, W = w;
                return Angles(W * W + X * X - Y * Y - Z * Z, 2 * (X * Z + W * Y), 2 * (X * Y + W * Z), W * W - X * X + Y * Y - Z * Z,
                    2 * (Y * Z - W * X), 2 * (X * Z - W * Y), W * W - X * X - Y * Y + Z * Z);
            }
        }
        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
        public static float Angle(Quaternion a, Quaternion b)
        {
            float d = Mathf.Min(Mathf.Abs(Dot(a, b)), 1);
            return d >= 1 - 1e-6f ? 0 : Mathf.Acos(d) * 2 * Mathf.Rad2Deg;
        }
        /// <summary>
        /// A zero quaternion gives NaN components here. Unity's normalized returns identity when
        /// the length is below its epsilon.
        /// </summary>
        public Quaternion normalized { get { float m = Mathf.Sqrt(Dot(this, this)); return new Quaternion(x / m, y / m, z / m, w / m); } }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            return Blend(a, b, 1 - t, Dot(a, b) < 0 ? -t : t).normalized;
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double d = Dot(a, b), s = d < 0 ? -1 : 1;
            if (d * s > 0.9995) return Lerp(a, b, t);
            double th = SM.Acos(d * s), sn = SM.Sin(th);
            return Blend(a, b, (float)(SM.Sin((1 - t) * th) / sn), (float)(s * SM.Sin(t * th) / sn));
        }
        static Quaternion Blend(Quaternion a, Quaternion b, float ka, float kb)
        {
            return new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
        }
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)SM.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI, Epsilon = float.Epsilon,
            Infinity = float.PositiveInfinity;
        public static float Abs(float f) { return SM.Abs(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Max(params float[] v) { return v.Length == 0 ? 0 : System.Linq.Enumerable.Max(v); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float DeltaAngle(float c, float t) { float d = Repeat(t - c, 360); return d > 180 ? d - 360 : d; }
        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0, length); }
        // Out of range (infinity, NaN) gives int.MinValue, as the engine's x86 conversion does.
        public static int RoundToInt(float f) { return ToInt(SM.Round(f)); }
        public static int FloorToInt(float f) { return ToInt(SM.Floor(f)); }
        static int ToInt(double d) { return d >= int.MinValue && d <= int.MaxValue ? (int)d : int.MinValue; }
        public static float Floor(float f) { return (float)SM.Floor(f); }
        public static bool Approximately(float a, float b) { return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8); }
        public static float Sin(float f) { return (float)SM.Sin(f); }
        public static float Tan(float f) { return (float)SM.Tan(f); }
        public static float Acos(float f) { return (float)SM.Acos(f); }
        public static float Sqrt(float f) { return (float)SM.Sqrt(f); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static readonly Color clear = new Color(0, 0, 0, 0), white = new Color(1, 1, 1), black = new Color(0, 0, 0);
        public static Color Lerp(Color x, Color y, float t) { return x + (y - x) * Mathf.Clamp01(t); }
        public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static bool operator ==(Color x, Color y) { Color d = x - y; return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        /// <summary>
        /// The result is in [0, 1) here, since NextDouble never returns 1. Unity documents
        /// Random.value as inclusive of both 0 and 1.
        /// </summary>
        public static float value { get { return (float)rng.NextDouble(); } }
        /// <summary>
        /// The max value is never returned here. Unity documents the float Range as inclusive of
        /// max.
        /// </summary>
        public static float Range(float min, float max) { return min + value * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public struct Rect
    {
        public float width, height;
        /// <summary>
        /// This stub holds only a size. Unity's Rect also has a position (x, y) and its related
        /// members.
        /// </summary>
        public Rect(float width, float height) { this.width = width; this.height = height; }
        public Vector2 size { get { return new Vector2(width, height); } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }
}
