// Stand-in for the Unity engine: maths (vectors, quaternion, matrix, rect, bounds, colours, Mathf,
// Random), written from the callers and the maths. Angles are degrees; Euler rotations apply Z, then X,
// then Y, as in Unity.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 down => new Vector2(0, -1);
		public static Vector2 left => new Vector2(-1, 0);
		public static Vector2 right => new Vector2(1, 0);
		public float sqrMagnitude => x * x + y * y;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static float Dot(Vector2 lhs, Vector2 rhs) => lhs.x * rhs.x + lhs.y * rhs.y;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => a * d;
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		/// <summary>Approximate, as in Unity: the difference's square length is below 1e-10.</summary>
		public static bool operator ==(Vector2 lhs, Vector2 rhs) => (lhs - rhs).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector2 lhs, Vector2 rhs) => !(lhs == rhs);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
		public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
		public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float h = angle * Mathf.Deg2Rad / 2, s = MathF.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
		}
		/// <summary>Rotation about Z, then X, then Y (degrees).</summary>
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
		/// <summary>The inverse of a unit quaternion (its conjugate).</summary>
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		/// <summary>Euler angles in [0, 360) such that Euler(result) is this rotation.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y), m12 = 2 * (y * z - w * x);
				float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
				float ax = MathF.Atan2(-m12, MathF.Sqrt(m02 * m02 + m22 * m22)), ay, az;
				if (MathF.Abs(m12) < 0.99999f) { ay = MathF.Atan2(m02, m22); az = MathF.Atan2(m10, m11); }
				else { ay = MathF.Atan2(-m20, m00); az = 0; }
				return new Vector3(Wrap(ax * Mathf.Rad2Deg), Wrap(ay * Mathf.Rad2Deg), Wrap(az * Mathf.Rad2Deg));
			}
		}
		static float Wrap(float a)
		{
			a %= 360;
			if (a < 0) a += 360;
			return a < 360 ? a + 0f : 0;
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (d < 0) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			float ka = 1 - t, kb = t;
			if (d < 0.9995f)
			{
				float th = MathF.Acos(d), s = MathF.Sin(th);
				ka = MathF.Sin(ka * th) / s; kb = MathF.Sin(kb * th) / s;
			}
			var q = new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
			float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			var u = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = 2 * Vector3.Cross(u, point);
			return point + rotation.w * t + Vector3.Cross(u, t);
		}
	}

	/// <summary>A 4x4 transform matrix, fields mRC (row R, column C); the bottom row is always 0 0 0 1, so it has no fields.</summary>
	public struct Matrix4x4
	{
		public float m00, m10, m20, m01, m11, m21, m02, m12, m22, m03, m13, m23;
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z);
			return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = pos.x, m13 = pos.y, m23 = pos.z };
		}
		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m00 * p.x + m01 * p.y + m02 * p.z + m03,
			m10 * p.x + m11 * p.y + m12 * p.z + m13,
			m20 * p.x + m21 * p.y + m22 * p.z + m23);
	}

	/// <summary>An axis-aligned rectangle; Contains takes min inclusive and max exclusive, as Unity.</summary>
	public struct Rect
	{
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		public Vector2 position => new Vector2(x, y);
		public Vector2 size => new Vector2(width, height);
		public Vector2 center { get => new Vector2(x + width / 2, y + height / 2); set { x = value.x - width / 2; y = value.y - height / 2; } }
		public Vector2 min => new Vector2(xMin, yMin);
		public Vector2 max => new Vector2(xMax, yMax);
		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
		public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		public bool Contains(Vector3 point) => Contains((Vector2)point);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
		public Vector3 center { get; set; }
		public Vector3 extents { get; set; }
		public Vector3 size => extents * 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) / 2; center = min + extents; }
		public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		public void Encapsulate(Bounds bounds) => SetMinMax(Vector3.Min(min, bounds.min), Vector3.Max(max, bounds.max));
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color blue => new Color(0, 0, 1);
		public static Color yellow => new Color(1, 0.921568632f, 0.0156862754f);
		public static Color white => new Color(1, 1, 1);
	}

	/// <summary>A colour of four bytes.</summary>
	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = 0.0174532924f;
		public const float Rad2Deg = 57.29578f;
		public static float Abs(float f) => MathF.Abs(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		/// <summary>1 for zero or more, else -1 (as Unity).</summary>
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Floor(float f) => MathF.Floor(f);
		public static float Ceil(float f) => MathF.Ceiling(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => Clamp(value, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float MoveTowards(float current, float target, float maxDelta) =>
			Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), float.Epsilon * 8);
	}

	public static class Random
	{
		/// <summary>
		/// Range(int, int) hands its bounds straight to this generator's Next, so a min above max
		/// throws here, whereas Unity's Random.Range swaps the bounds instead of throwing.
		/// </summary>
		static readonly System.Random rng = new System.Random();
		/// <summary>In [0, 1], both ends included.</summary>
		public static float value => (float)(rng.Next(int.MaxValue) / (double)(int.MaxValue - 1));
		/// <summary>In [min, max], both ends included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;
		/// <summary>In [min, max): max excluded.</summary>
		public static int Range(int min, int max) => rng.Next(min, max);
	}
}
