// Stands in for the host game's engine: its math types, written from what the mod calls.
// System.Numerics does the matrix work.
using System;
using SN = System.Numerics;

namespace Engine
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }
		public Vector2(float v) { X = v; Y = v; }

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.X * b.X, a.Y * b.Y);
		public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
	}

	public struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3 Zero = new Vector3(0f);
		public static readonly Vector3 UnitY = new Vector3(0f, 1f, 0f);
		public static readonly Vector3 UnitZ = new Vector3(0f, 0f, 1f);

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
		public Vector3(float v) { X = v; Y = v; Z = v; }

		internal SN.Vector3 N => new SN.Vector3(X, Y, Z);
		internal static Vector3 From(SN.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

		public float Length() => MathF.Sqrt(LengthSquared());
		public float LengthSquared() => X * X + Y * Y + Z * Z;

		public static Vector3 Normalize(Vector3 v)
		{
			float length = v.Length();
			return length > 0f ? v / length : Zero;
		}

		public static float Distance(Vector3 a, Vector3 b) => (a - b).Length();
		public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		public static Vector3 Transform(Vector3 v, Matrix m) => From(SN.Vector3.Transform(v.N, m.N));
		public static Vector3 TransformNormal(Vector3 v, Matrix m) => From(SN.Vector3.TransformNormal(v.N, m.N));

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
		public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
		public static Vector3 operator *(float s, Vector3 a) => a * s;
		public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);
		public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
		public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

		public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
		public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
		public override string ToString() => $"{X},{Y},{Z}";
	}

	public struct Point2 : IEquatable<Point2>
	{
		public int X;
		public int Y;

		public Point2(int x, int y) { X = x; Y = y; }

		public bool Equals(Point2 other) => X == other.X && Y == other.Y;
		public override bool Equals(object obj) => obj is Point2 p && Equals(p);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public static bool operator ==(Point2 a, Point2 b) => a.Equals(b);
		public static bool operator !=(Point2 a, Point2 b) => !a.Equals(b);
	}

	public struct Point3 : IEquatable<Point3>
	{
		public int X;
		public int Y;
		public int Z;

		public Point3(int x, int y, int z) { X = x; Y = y; Z = z; }

		public bool Equals(Point3 other) => X == other.X && Y == other.Y && Z == other.Z;
		public override bool Equals(object obj) => obj is Point3 p && Equals(p);
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
		public static bool operator ==(Point3 a, Point3 b) => a.Equals(b);
		public static bool operator !=(Point3 a, Point3 b) => !a.Equals(b);
		public override string ToString() => $"{X},{Y},{Z}";
	}

	public struct Quaternion
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public static readonly Quaternion Identity = new Quaternion { W = 1f };

		internal SN.Quaternion N => new SN.Quaternion(X, Y, Z, W);

		public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
		{
			SN.Quaternion q = SN.Quaternion.CreateFromAxisAngle(axis.N, angle);
			return new Quaternion { X = q.X, Y = q.Y, Z = q.Z, W = q.W };
		}
	}

	/// <summary>
	/// Row-vector matrix: Right, Up and Backward are the first three rows, Forward is -Z.
	/// </summary>
	public struct Matrix
	{
		internal SN.Matrix4x4 N;

		internal Matrix(SN.Matrix4x4 m) { N = m; }

		public static readonly Matrix Identity = new Matrix(SN.Matrix4x4.Identity);

		public Vector3 Right => new Vector3(N.M11, N.M12, N.M13);
		public Vector3 Up => new Vector3(N.M21, N.M22, N.M23);
		public Vector3 Forward => new Vector3(-N.M31, -N.M32, -N.M33);
		public Vector3 Translation => new Vector3(N.M41, N.M42, N.M43);

		public static Matrix CreateTranslation(float x, float y, float z) => new Matrix(SN.Matrix4x4.CreateTranslation(x, y, z));
		public static Matrix CreateTranslation(Vector3 v) => CreateTranslation(v.X, v.Y, v.Z);
		public static Matrix CreateScale(float s) => new Matrix(SN.Matrix4x4.CreateScale(s));
		public static Matrix CreateFromQuaternion(Quaternion q) => new Matrix(SN.Matrix4x4.CreateFromQuaternion(q.N));
		public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up) => new Matrix(SN.Matrix4x4.CreateLookAt(position.N, target.N, up.N));

		public static Matrix Invert(Matrix m)
		{
			SN.Matrix4x4.Invert(m.N, out SN.Matrix4x4 result);
			return new Matrix(result);
		}

		public static Matrix operator *(Matrix a, Matrix b) => new Matrix(a.N * b.N);
	}

	public struct Ray3
	{
		public Vector3 Position;
		public Vector3 Direction;

		public Ray3(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }
	}

	public struct Color
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

		public static Color White => new Color(255, 255, 255);
		public static Color Red => new Color(255, 0, 0);
		public static Color Transparent => new Color(0, 0, 0, 0);

		public static Color Lerp(Color c1, Color c2, float f) => new Color(
			(int)MathF.Round(MathUtils.Lerp(c1.R, c2.R, f)), (int)MathF.Round(MathUtils.Lerp(c1.G, c2.G, f)),
			(int)MathF.Round(MathUtils.Lerp(c1.B, c2.B, f)), (int)MathF.Round(MathUtils.Lerp(c1.A, c2.A, f)));

		public override string ToString() => $"{R},{G},{B},{A}";
	}

	public static class MathUtils
	{
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Clamp(float x, float min, float max) => Math.Clamp(x, min, max);
		public static float Lerp(float a, float b, float f) => a + (b - a) * f;
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Pow(float x, float n) => MathF.Pow(x, n);
		public static double Remainder(double x, double y) => x - Math.Floor(x / y) * y;
		public static float Saturate(float x) => Math.Clamp(x, 0f, 1f);
		public static float Sqrt(float x) => MathF.Sqrt(x);
	}
}
