// Stand-in for the Unity engine, which this machine lacks: the vector, rotation, colour and ray types with the members
// the scripts call.
using System;

namespace UnityEngine
{
	/// <summary>
	/// As record structs, == on Vector2 and Vector3 compares components exactly, unlike Unity,
	/// whose vector equality accepts differences of about 1e-5.
	/// </summary>
	public record struct Vector2(float x, float y)
	{
		public static Vector2 zero => new Vector2(0, 0);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

		public static float Distance(Vector2 a, Vector2 b) => ((Vector3)(a - b)).magnitude;
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);

		public override readonly string ToString() => $"({x:F2}, {y:F2})";
	}

	public record struct Vector3(float x, float y, float z)
	{
		public Vector3(float x, float y) : this(x, y, 0) { }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);

		public readonly float magnitude => MathF.Sqrt(x * x + y * y + z * z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

		/// <summary>
		/// Turns a toward b about the origin by the share t of the angle between them, its length going from a's to b's.
		/// </summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float lengthA = a.magnitude, lengthB = b.magnitude;
			if (lengthA == 0 || lengthB == 0)
				return Lerp(a, b, t);
			Vector3 from = a / lengthA, to = b / lengthB;
			float cos = from.x * to.x + from.y * to.y + from.z * to.z;
			Vector3 across = to - from * cos;
			float sin = across.magnitude;
			// Parallel or opposite: no plane to turn in.
			if (sin < 1e-4f)
				return Lerp(a, b, t);
			float angle = MathF.Atan2(sin, cos);
			return (from * MathF.Cos(angle * t) + across / sin * MathF.Sin(angle * t)) * (lengthA + (lengthB - lengthA) * t);
		}

		public override readonly string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	/// <summary>
	/// Equality here is exact on the four numbers, unlike Unity, which compares rotations through a
	/// dot-product threshold.
	/// </summary>
	public record struct Quaternion(float x, float y, float z, float w)
	{
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		// Unity's order: about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, 0, 1, 0) * AngleAxis(x, 1, 0, 0) * AngleAxis(z, 0, 0, 1);

		static Quaternion AngleAxis(float degrees, float x, float y, float z)
		{
			float half = degrees * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
			return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
		}

		public readonly Vector3 eulerAngles
		{
			get
			{
				Vector3 radians = new Vector3(
					MathF.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1)),
					MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)),
					MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)));
				Vector3 degrees = radians * Mathf.Rad2Deg + new Vector3(360, 360, 360);
				return new Vector3(degrees.x % 360, degrees.y % 360, degrees.z % 360);
			}
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion turned = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(turned.x, turned.y, turned.z);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float cos = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (cos < 0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				cos = -cos;
			}
			float weightA = 1 - t, weightB = t;
			if (cos < 0.9995f)
			{
				float angle = MathF.Acos(cos), sin = MathF.Sin(angle);
				weightA = MathF.Sin((1 - t) * angle) / sin;
				weightB = MathF.Sin(t * angle) / sin;
			}
			Quaternion q = new Quaternion(weightA * a.x + weightB * b.x, weightA * a.y + weightB * b.y, weightA * a.z + weightB * b.z, weightA * a.w + weightB * b.w);
			float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}
	}

	/// <summary>
	/// Equality here is exact, unlike Unity, whose Color == compares approximately as a
	/// four-component vector.
	/// </summary>
	public record struct Color(float r, float g, float b, float a);

	public record struct Rect(float x, float y, float width, float height);

	public record struct Ray(Vector3 origin, Vector3 direction);

	public struct RaycastHit { }

	public static class Physics
	{
		// The stand-in scene has no colliders, so nothing is hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			return false;
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = MathF.PI / 180;
		public const float Rad2Deg = 180 / MathF.PI;

		public static float Min(float a, float b) => MathF.Min(a, b);
		public static float Clamp(float value, float min, float max) => MathF.Max(min, MathF.Min(max, value));
		public static float Clamp01(float value) => Clamp(value, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;
		public static int RoundToInt(float f) => (int)MathF.Round(f, MidpointRounding.ToEven);
	}
}
