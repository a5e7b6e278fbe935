// Stand-in for the Unity engine (UnityEngine): Mathf, Vector2, Vector3, Quaternion, Rect, Color, Color32.
using System;
using M = System.MathF;

namespace UnityEngine {
public static class Mathf {
	public const float PI = M.PI, Rad2Deg = 180f / M.PI, Deg2Rad = M.PI / 180f;
	public static float Abs(float f) => M.Abs(f);
	public static float Sin(float f) => M.Sin(f);
	public static float Cos(float f) => M.Cos(f);
	public static float Acos(float f) => M.Acos(f);
	public static float Sqrt(float f) => M.Sqrt(f);
	public static float Sign(float f) => f >= 0 ? 1 : -1;
	public static float Min(float a, float b) => a < b ? a : b;
	public static int Min(int a, int b) => a < b ? a : b;
	public static float Max(float a, float b) => a > b ? a : b;
	public static int Max(int a, int b) => a > b ? a : b;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0, 1);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float Round(float f) => M.Round(f, MidpointRounding.ToEven);
	public static int RoundToInt(float f) => (int)Round(f);
	public static int FloorToInt(float f) => (int)M.Floor(f);
	public static int CeilToInt(float f) => (int)M.Ceiling(f);
}

public struct Vector2 : IEquatable<Vector2> {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => default;
	public float magnitude => M.Sqrt(x * x + y * y);
	public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1E-05f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	public bool Equals(Vector2 o) => x == o.x && y == o.y;
	public override bool Equals(object o) => o is Vector2 v && Equals(v);
	public override int GetHashCode() => HashCode.Combine(x, y);
	public override string ToString() => $"({x:F1}, {y:F1})";
}

/// <summary>
/// Unlike Unity's Vector3, this one has no division by a float and no normalized, Dot or Cross.
/// </summary>
public struct Vector3 : IEquatable<Vector3> {
	public float x, y, z;
	public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero => default;
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 right => new Vector3(1, 0, 0);
	public float magnitude => M.Sqrt(x * x + y * y + z * z);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1E-05f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
	public override bool Equals(object o) => o is Vector3 v && Equals(v);
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);
	// Unity order: Z, then X, then Y
	public static Quaternion Euler(float x, float y, float z) {
		Quaternion A(float d, float ax, float ay, float az) { float h = d * Mathf.Deg2Rad / 2, s = M.Sin(h); return new Quaternion(ax * s, ay * s, az * s, M.Cos(h)); }
		return A(y, 0, 1, 0) * A(x, 1, 0, 0) * A(z, 0, 0, 1);
	}
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
	public Vector3 eulerAngles {
		get {
			float sx = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
			float ex = M.Asin(sx), ey = M.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y)), ez = M.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
			float N(float r) { float d = r * Mathf.Rad2Deg % 360; return d < 0 ? d + 360 : d; }
			return new Vector3(N(ex), N(ey), N(ez));
		}
	}
	/// <summary>
	/// Unity also multiplies a Quaternion by a Vector3 to rotate it; this stub has only Quaternion
	/// times Quaternion.
	/// </summary>
	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
	public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
	public float xMin => x;
	public float yMin => y;
	public float xMax => x + width;
	public float yMax => y + height;
	public Vector2 center => new Vector2(x + width / 2, y + height / 2);
	public Vector2 size => new Vector2(width, height);
	public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
	public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new Color(1, 1, 1);
	public static Color red => new Color(1, 0, 0);
	public static Color Lerp(Color x, Color y, float t) {
		t = Mathf.Clamp01(t);
		return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}
	public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public struct Color32 {
	public byte r, g, b, a;
	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	static byte B(float f) => (byte)Mathf.Clamp(M.Round(f * 255), 0, 255);
	public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
}
}
