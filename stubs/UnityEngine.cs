// Stand-in for the Unity engine: only the members that the plugin calls, with real vector and quaternion math.
using System;

namespace UnityEngine
{
	/// <summary>
	/// This MonoBehaviour is an empty class with no base, unlike Unity's, which derives from
	/// Behaviour and cannot be meaningfully created with new; here the plugin is created and run
	/// without a game object.
	/// </summary>
	public class MonoBehaviour
	{
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0f, 1f);
		}

		public static float Pow(float f, float p)
		{
			return (float)Math.Pow(f, p);
		}

		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0f, 0f);
		public float sqrMagnitude => x * x + y * y;

		public void Normalize()
		{
			float magnitude = (float)Math.Sqrt(sqrMagnitude);
			this = magnitude > 1E-05f ? new Vector2(x / magnitude, y / magnitude) : zero;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	}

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

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public float sqrMagnitude => x * x + y * y + z * z;

		public Vector3 normalized
		{
			get
			{
				Vector3 result = this;
				result.Normalize();
				return result;
			}
		}

		public void Normalize()
		{
			float magnitude = (float)Math.Sqrt(sqrMagnitude);
			this = magnitude > 1E-05f ? new Vector3(x / magnitude, y / magnitude, z / magnitude) : zero;
		}

		/// <summary>
		/// Cross is internal here, unlike Unity's public Vector3.Cross.
		/// </summary>
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		// Normalizing (from × to, 1 + from · to) gives the shortest rotation that turns from onto to.
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 from = fromDirection.normalized;
			Vector3 to = toDirection.normalized;
			Vector3 axis = Vector3.Cross(from, to);
			float w = 1f + from.x * to.x + from.y * to.y + from.z * to.z;
			if (w < 1E-06f)
			{
				// Opposite directions: half a turn about any axis square to from.
				axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up);
				w = 0f;
			}
			float length = (float)Math.Sqrt(axis.sqrMagnitude + w * w);
			return new Quaternion { x = axis.x / length, y = axis.y / length, z = axis.z / length, w = w / length };
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = 2f * Vector3.Cross(axis, point);
			return point + rotation.w * t + Vector3.Cross(axis, t);
		}
	}
}
