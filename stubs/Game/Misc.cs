// Stands in for the host game's random numbers, noise, camera and game widget.
using System;
using Engine;

namespace Game
{
	public class Random : Engine.Random
	{
		public Random()
		{
		}

		public Random(int seed) : base(seed)
		{
		}
	}

	/// <summary>
	/// One-dimensional gradient noise, from 0 to 1.
	/// </summary>
	public static class SimplexNoise
	{
		private static float Gradient(int i)
		{
			uint h = (uint)i * 374761393u;
			h = (h ^ (h >> 13)) * 1274126177u;
			return (h & 0xFFFF) / 32767.5f - 1f;
		}

		public static float Noise(float x)
		{
			int i = (int)MathF.Floor(x);
			float f = x - i;
			float t = f * f * (3f - 2f * f);
			return 0.5f + 0.5f * MathUtils.Lerp(Gradient(i) * f, Gradient(i + 1) * (f - 1f), t);
		}

		public static float OctavedNoise(float x, float frequency, int octaves, float frequencyStep, float amplitudeStep, bool ridged)
		{
			float sum = 0f;
			float amplitude = 1f;
			float total = 0f;
			for (int i = 0; i < octaves; i++)
			{
				float n = Noise(x * frequency);
				sum += amplitude * (ridged ? 1f - MathF.Abs(2f * n - 1f) : n);
				total += amplitude;
				amplitude *= amplitudeStep;
				frequency *= frequencyStep;
			}
			return sum / total;
		}
	}

	/// <summary>
	/// Looks from ViewPosition along ViewDirection; screen points are in view space.
	/// </summary>
	public class Camera
	{
		public Vector3 ViewPosition;

		public Vector3 ViewDirection = -Vector3.UnitZ;

		public Vector3 ViewUp = Vector3.UnitY;

		public Matrix ViewMatrix => Matrix.CreateLookAt(ViewPosition, ViewPosition + ViewDirection, ViewUp);

		public Vector3 ScreenToWorld(Vector3 screenPoint, Matrix worldMatrix) => Vector3.Transform(screenPoint, Matrix.Invert(worldMatrix * ViewMatrix));
	}

	public class GameWidget
	{
		public Camera ActiveCamera = new Camera();
	}
}
