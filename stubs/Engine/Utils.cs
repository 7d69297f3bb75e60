// Stands in for the host game's engine: random numbers, lists, enums, noise and value parsing,
// written from what the mod calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Engine
{
	public class Random
	{
		private readonly System.Random m_random;

		public Random() { m_random = new System.Random(); }
		public Random(int seed) { m_random = new System.Random(seed); }

		/// <summary>
		/// Both bounds are included.
		/// </summary>
		public int Int(int min, int max) => m_random.Next(min, max + 1);

		public float Float(float min, float max) => min + (float)m_random.NextDouble() * (max - min);

		/// <summary>
		/// A vector of the given length in a random direction.
		/// </summary>
		public Vector3 Vector3(float length)
		{
			Vector3 v;
			do
			{
				v = new Vector3(Float(-1f, 1f), Float(-1f, 1f), Float(-1f, 1f));
			}
			while (v.LengthSquared() < 0.01f || v.LengthSquared() > 1f);
			return Engine.Vector3.Normalize(v) * length;
		}
	}

	public class DynamicArray<T> : List<T>
	{
	}

	public static class EnumUtils
	{
		public static IList<int> GetEnumValues(Type type) => Enum.GetValues(type).Cast<object>().Select(Convert.ToInt32).ToList();
	}
}

namespace Engine.Serialization
{
	/// <summary>
	/// Turns the text of a database attribute into the type a caller asks for.
	/// </summary>
	public static class HumanReadableConverter
	{
		public static object ConvertFromString(Type type, string text)
		{
			if (type.IsEnum)
			{
				return Enum.Parse(type, text);
			}
			float[] parts = type == typeof(Point3) || type == typeof(Vector3) ? text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray() : null;
			if (type == typeof(Point3))
			{
				return new Point3((int)parts[0], (int)parts[1], (int)parts[2]);
			}
			if (type == typeof(Vector3))
			{
				return new Vector3(parts[0], parts[1], parts[2]);
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
