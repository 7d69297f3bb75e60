// Stands in for the host game's subsystems: time, world info, sky and weather, and the lists of
// sounds, noises, particles, explosions, pickables, projectiles, bodies, players and block
// entities that a run produces, kept for reading.
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Graphics;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public enum UpdateOrder
	{
		Early = -1,
		Default = 0
	}

	public interface IUpdateable
	{
		UpdateOrder UpdateOrder { get; }

		void Update(float dt);
	}

	public interface IDrawable
	{
		int[] DrawOrders { get; }

		void Draw(Camera camera, int drawOrder);
	}

	public enum GameMode
	{
		Creative,
		Survival
	}

	public enum TerrainGenerationMode
	{
		Continent,
		FlatContinent,
		FlatIsland
	}

	public class WorldSettings
	{
		public GameMode GameMode = GameMode.Survival;
		public TerrainGenerationMode TerrainGenerationMode = TerrainGenerationMode.FlatContinent;
		public int Seed;
	}

	public static class SettingsManager
	{
		public static bool FlipVerticalAxis;
	}

	/// <summary>
	/// Sounds that are not placed in the world, such as interface clicks.
	/// </summary>
	public static class AudioManager
	{
		public static List<string> Sounds = new List<string>();

		/// <summary>
		/// Only adds the name to Sounds and ignores volume, pitch and pan; the game's AudioManager
		/// plays the sound.
		/// </summary>
		public static void PlaySound(string name, float volume, float pitch, float pan)
		{
			lock (Sounds)
			{
				Sounds.Add(name);
			}
		}
	}

	/// <summary>
	/// A machine with no states: Update has nothing to run.
	/// </summary>
	public class StateMachine
	{
		public void Update()
		{
		}
	}

	public class SubsystemGameInfo : Subsystem
	{
		public WorldSettings WorldSettings;

		public double TotalElapsedGameTime;

		public override void Load(ValuesDictionary valuesDictionary)
		{
			WorldSettings = new WorldSettings
			{
				GameMode = valuesDictionary.GetValue<GameMode>("GameMode"),
				TerrainGenerationMode = valuesDictionary.GetValue<TerrainGenerationMode>("TerrainGenerationMode"),
				Seed = valuesDictionary.GetValue<int>("Seed")
			};
			TotalElapsedGameTime = valuesDictionary.GetValue<double>("TotalElapsedGameTime");
		}

		public override void Save(ValuesDictionary valuesDictionary)
		{
			valuesDictionary.SetValue("TotalElapsedGameTime", TotalElapsedGameTime);
		}
	}

	public class SubsystemTime : Subsystem
	{
		private SubsystemGameInfo m_subsystemGameInfo;

		public float GameTimeDelta;

		public double GameTime => m_subsystemGameInfo.TotalElapsedGameTime;

		public override void Load(ValuesDictionary valuesDictionary)
		{
			m_subsystemGameInfo = Project.FindSubsystem<SubsystemGameInfo>(true);
		}

		public void Step(float dt)
		{
			GameTimeDelta = dt;
			m_subsystemGameInfo.TotalElapsedGameTime += dt;
		}

		/// <summary>
		/// True on the step in which game time passes a multiple of period, shifted by offset.
		/// </summary>
		public bool PeriodicGameTimeEvent(double period, double offset)
		{
			return Math.Floor((GameTime - offset) / period) > Math.Floor((GameTime - GameTimeDelta - offset) / period);
		}
	}

	/// <summary>
	/// A day lasts DayDuration seconds; TimeOfDayOffset is where in the day the world began.
	/// </summary>
	public class SubsystemTimeOfDay : Subsystem
	{
		public const float DayDuration = 1200f;

		private SubsystemGameInfo m_subsystemGameInfo;

		public bool TimeOfDayEnabled;

		public float TimeOfDayOffset;

		public float TimeOfDay => TimeOfDayEnabled ? (float)MathUtils.Remainder(m_subsystemGameInfo.TotalElapsedGameTime / DayDuration + TimeOfDayOffset, 1.0) : 0.5f;

		public override void Load(ValuesDictionary valuesDictionary)
		{
			m_subsystemGameInfo = Project.FindSubsystem<SubsystemGameInfo>(true);
			TimeOfDayEnabled = valuesDictionary.GetValue<bool>("TimeOfDayEnabled");
			TimeOfDayOffset = valuesDictionary.GetValue<float>("TimeOfDayOffset");
		}
	}

	public class SubsystemWeather : Subsystem
	{
		public float GlobalPrecipitationIntensity;
	}

	public class SubsystemSky : Subsystem
	{
		private SubsystemTimeOfDay m_subsystemTimeOfDay;

		public SubsystemWeather m_subsystemWeather;

		public List<Vector3> LightningStrikes = new List<Vector3>();

		/// <summary>
		/// Full light around noon, none at night (time of day below about 0.23 or above 0.77).
		/// </summary>
		public float SkyLightIntensity => MathUtils.Saturate(0.5f + 2f * MathF.Sin(2f * MathF.PI * (m_subsystemTimeOfDay.TimeOfDay - 0.25f)));

		public override void Load(ValuesDictionary valuesDictionary)
		{
			m_subsystemTimeOfDay = Project.FindSubsystem<SubsystemTimeOfDay>(true);
			m_subsystemWeather = Project.FindSubsystem<SubsystemWeather>(true);
		}

		public void MakeLightningStrike(Vector3 targetPosition)
		{
			LightningStrikes.Add(targetPosition);
		}
	}

	public class SubsystemAudio : Subsystem
	{
		public List<string> Sounds = new List<string>();

		/// <summary>
		/// Only records the name and ignores every other argument, unlike the game's
		/// SubsystemAudio, which plays the sound at the given position.
		/// </summary>
		public void PlaySound(string name, float volume, float pitch, Vector3 position, float minDistance, bool autoDelay)
		{
			Sounds.Add(name);
		}

		public void PlayRandomSound(string directory, float volume, float pitch, Vector3 position, float minDistance, bool autoDelay)
		{
			Sounds.Add(directory);
		}
	}

	public class SubsystemSoundMaterials : Subsystem
	{
		public void PlayImpactSound(int value, Vector3 position, float loudnessMultiplier)
		{
			Project.FindSubsystem<SubsystemAudio>(true).PlayRandomSound("Audio/Impacts", loudnessMultiplier, 0f, position, 4f, true);
		}
	}

	public class SubsystemNoise : Subsystem
	{
		public List<Vector3> Noises = new List<Vector3>();

		/// <summary>
		/// Only records the position and ignores loudness and range; the game's subsystem passes
		/// the noise to listeners within range.
		/// </summary>
		public void MakeNoise(Vector3 position, float loudness, float range)
		{
			Noises.Add(position);
		}
	}

	public class ParticleSystemBase
	{
		public Vector3 Position;
	}

	public class GunSmokeParticleSystem : ParticleSystemBase
	{
		public GunSmokeParticleSystem(SubsystemTerrain terrain, Vector3 position, Vector3 direction) { Position = position; }
	}

	public class FireParticleSystem : ParticleSystemBase
	{
		public bool IsStopped;

		public FireParticleSystem(Vector3 position, float size, float maxVisibilityDistance) { Position = position; }
	}

	public class KillParticleSystem : ParticleSystemBase
	{
		public KillParticleSystem(SubsystemTerrain terrain, Vector3 position, float size) { Position = position; }
	}

	public class ExplosionParticleSystem : ParticleSystemBase
	{
	}

	public class BlockDebrisParticleSystem : ParticleSystemBase
	{
		public int Value;
	}

	public class SmokeTrailParticleSystem : ParticleSystemBase
	{
		public SmokeTrailParticleSystem(int particlesCount, float size, float maxDuration, Color color)
		{
		}
	}

	public class SubsystemParticles : Subsystem
	{
		public List<ParticleSystemBase> ParticleSystems = new List<ParticleSystemBase>();

		/// <summary>
		/// The system is only stored, never updated or drawn, unlike in the game, where added
		/// particle systems are simulated and rendered.
		/// </summary>
		public void AddParticleSystem(ParticleSystemBase particleSystem)
		{
			ParticleSystems.Add(particleSystem);
		}
	}

	public class Explosion
	{
		public Point3 Point;
		public float Pressure;
		public bool IsIncendiary;
	}

	public class SubsystemExplosions : Subsystem
	{
		public List<Explosion> Explosions = new List<Explosion>();

		/// <summary>
		/// Only records the explosion; the game's SubsystemExplosions destroys blocks and damages
		/// bodies according to the pressure.
		/// </summary>
		public void AddExplosion(int x, int y, int z, float pressure, bool isIncendiary, bool noExplosionSound)
		{
			Explosions.Add(new Explosion { Point = new Point3(x, y, z), Pressure = pressure, IsIncendiary = isIncendiary });
		}
	}

	public class SubsystemModelsRenderer : Subsystem
	{
		public PrimitivesRenderer3D PrimitivesRenderer = new PrimitivesRenderer3D();
	}

	/// <summary>
	/// Calls Update on every updateable subsystem and on every updateable component of an added
	/// entity, earlier orders first.
	/// </summary>
	public class SubsystemUpdate : Subsystem
	{
		private List<IUpdateable> m_updateables = new List<IUpdateable>();

		public override void Load(ValuesDictionary valuesDictionary)
		{
			m_updateables.AddRange(Project.Subsystems.OfType<IUpdateable>());
		}

		public override void OnEntityAdded(Entity entity)
		{
			m_updateables.AddRange(entity.Components.OfType<IUpdateable>());
		}

		public override void OnEntityRemoved(Entity entity)
		{
			m_updateables.RemoveAll(u => u is Component c && c.Entity == entity);
		}

		public void Update(float dt)
		{
			foreach (IUpdateable updateable in m_updateables.OrderBy(u => u.UpdateOrder).ToList())
			{
				if (!(updateable is Component c) || c.IsAddedToProject)
				{
					updateable.Update(dt);
				}
			}
		}
	}

	public class SubsystemBodies : Subsystem
	{
		public List<ComponentBody> m_componentBodies = new List<ComponentBody>();

		public override void OnEntityAdded(Entity entity)
		{
			m_componentBodies.AddRange(entity.FindComponents<ComponentBody>());
		}

		public override void OnEntityRemoved(Entity entity)
		{
			m_componentBodies.RemoveAll(b => b.Entity == entity);
		}

		/// <summary>
		/// Bodies whose X and Z lie within the rectangle between the two corners.
		/// </summary>
		public void FindBodiesInArea(Vector2 corner1, Vector2 corner2, DynamicArray<ComponentBody> result)
		{
			result.AddRange(m_componentBodies.Where(b => b.Position.X >= corner1.X && b.Position.X <= corner2.X && b.Position.Z >= corner1.Y && b.Position.Z <= corner2.Y));
		}
	}

	public class SubsystemPlayers : Subsystem
	{
		public List<ComponentPlayer> ComponentPlayers = new List<ComponentPlayer>();

		public override void OnEntityAdded(Entity entity)
		{
			ComponentPlayers.AddRange(entity.FindComponents<ComponentPlayer>());
		}

		public override void OnEntityRemoved(Entity entity)
		{
			ComponentPlayers.RemoveAll(p => p.Entity == entity);
		}
	}

	public class SubsystemBlockEntities : Subsystem
	{
		public Dictionary<Point3, ComponentBlockEntity> m_blockEntities = new Dictionary<Point3, ComponentBlockEntity>();

		public override void OnEntityAdded(Entity entity)
		{
			ComponentBlockEntity blockEntity = entity.FindComponent<ComponentBlockEntity>();
			if (blockEntity != null)
			{
				m_blockEntities[blockEntity.Coordinates] = blockEntity;
			}
		}

		public override void OnEntityRemoved(Entity entity)
		{
			ComponentBlockEntity blockEntity = entity.FindComponent<ComponentBlockEntity>();
			if (blockEntity != null)
			{
				m_blockEntities.Remove(blockEntity.Coordinates);
			}
		}

		public ComponentBlockEntity GetBlockEntity(int x, int y, int z) => m_blockEntities.GetValueOrDefault(new Point3(x, y, z));
	}
}
