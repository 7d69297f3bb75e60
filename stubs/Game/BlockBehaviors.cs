// Stands in for the host game's block behaviors: the base class with its handlers, the registry
// that finds them by HandledBlocks and by the block data's Behaviors names, and the host's own
// behaviors that the mod derives from or looks up.
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public enum AimState
	{
		InProgress,
		Completed,
		Cancelled
	}

	public abstract class SubsystemBlockBehavior : Subsystem
	{
		public abstract int[] HandledBlocks { get; }

		public SubsystemTerrain SubsystemTerrain { get; private set; }

		public override void Load(ValuesDictionary valuesDictionary)
		{
			SubsystemTerrain = Project.FindSubsystem<SubsystemTerrain>(true);
		}

		public virtual bool OnInteract(TerrainRaycastResult raycastResult, ComponentMiner componentMiner) => false;

		public virtual bool OnUse(Ray3 ray, ComponentMiner componentMiner) => false;

		public virtual bool OnAim(Ray3 aim, ComponentMiner componentMiner, AimState state) => false;

		public virtual void OnBlockAdded(int value, int oldValue, int x, int y, int z)
		{
		}

		public virtual void OnBlockRemoved(int value, int newValue, int x, int y, int z)
		{
		}

		public virtual void OnBlockGenerated(int value, int x, int y, int z, bool isLoaded)
		{
		}

		public virtual void OnFiredAsProjectile(Projectile projectile)
		{
		}

		public virtual bool OnHitAsProjectile(CellFace? cellFace, ComponentBody componentBody, WorldItem worldItem) => false;
	}

	public class SubsystemBlockBehaviors : Subsystem
	{
		private List<SubsystemBlockBehavior>[] m_blockBehaviorsByContents = new List<SubsystemBlockBehavior>[BlocksManager.Blocks.Length];

		public override void Load(ValuesDictionary valuesDictionary)
		{
			for (int i = 0; i < m_blockBehaviorsByContents.Length; i++)
			{
				IEnumerable<SubsystemBlockBehavior> named = BlocksManager.Blocks[i].Behaviors.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
					.Select(name => Project.SubsystemsByName.GetValueOrDefault(name)).OfType<SubsystemBlockBehavior>();
				m_blockBehaviorsByContents[i] = Project.Subsystems.OfType<SubsystemBlockBehavior>().Where(b => b.HandledBlocks.Contains(i)).Union(named).ToList();
			}
		}

		public List<SubsystemBlockBehavior> GetBlockBehaviors(int contents) => m_blockBehaviorsByContents[contents];
	}

	/// <summary>
	/// Throws the used item as a projectile from the eyes along the ray.
	/// </summary>
	public class SubsystemThrowableBlockBehavior : SubsystemBlockBehavior
	{
		public override int[] HandledBlocks => new int[0];

		public override bool OnUse(Ray3 ray, ComponentMiner componentMiner)
		{
			Project.FindSubsystem<SubsystemProjectiles>(true).FireProjectile(componentMiner.ActiveBlockValue, componentMiner.ComponentCreature.ComponentCreatureModel.EyePosition, 20f * ray.Direction, Vector3.Zero, componentMiner.ComponentCreature);
			componentMiner.RemoveActiveTool(1);
			return true;
		}
	}

	public class SubsystemMusketBlockBehavior : SubsystemBlockBehavior
	{
		public Dictionary<ComponentMiner, double> m_aimStartTimes = new Dictionary<ComponentMiner, double>();
		public SubsystemTime m_subsystemTime;
		public SubsystemProjectiles m_subsystemProjectiles;
		public SubsystemAudio m_subsystemAudio;
		public SubsystemNoise m_subsystemNoise;
		public Random m_random = new Random();

		/// <summary>
		/// This class only looks up its subsystems, and OnAim keeps the base class's false, so
		/// aiming a musket does nothing in this stub; the host game's musket behavior loads and
		/// fires the musket through aiming.
		/// </summary>
		public override int[] HandledBlocks => new int[] { 212 };

		public override void Load(ValuesDictionary valuesDictionary)
		{
			base.Load(valuesDictionary);
			m_subsystemTime = Project.FindSubsystem<SubsystemTime>(true);
			m_subsystemProjectiles = Project.FindSubsystem<SubsystemProjectiles>(true);
			m_subsystemAudio = Project.FindSubsystem<SubsystemAudio>(true);
			m_subsystemNoise = Project.FindSubsystem<SubsystemNoise>(true);
		}
	}

	public class SubsystemCraftingTableBlockBehavior : SubsystemBlockBehavior
	{
		/// <summary>
		/// Has no OnInteract, so interacting with a crafting table opens nothing in this stub,
		/// unlike the host game, where interacting opens the crafting table's window.
		/// </summary>
		public override int[] HandledBlocks => new int[] { 27 };
	}

	public class SubsystemFurnaceBlockBehavior : SubsystemBlockBehavior
	{
		public Dictionary<Point3, FireParticleSystem> m_particleSystemsByCell = new Dictionary<Point3, FireParticleSystem>();

		public override int[] HandledBlocks => new int[] { 64, 65 };

		/// <summary>
		/// Lights the furnace's fire at its cell, once.
		/// </summary>
		public void AddFire(int value, int x, int y, int z)
		{
			Point3 point = new Point3(x, y, z);
			if (!m_particleSystemsByCell.ContainsKey(point))
			{
				FireParticleSystem fire = m_particleSystemsByCell[point] = new FireParticleSystem(new Vector3(x + 0.5f, y + 0.2f, z + 0.5f), 0.15f, 16f);
				Project.FindSubsystem<SubsystemParticles>(true).AddParticleSystem(fire);
			}
		}
	}

	public class SubsystemFireBlockBehavior : SubsystemBlockBehavior
	{
		public override int[] HandledBlocks => new int[0];
	}

	public class SubsystemExplosivesBlockBehavior : SubsystemBlockBehavior
	{
		public override int[] HandledBlocks => new int[0];
	}

	public class SubsystemDoorBlockBehavior : SubsystemBlockBehavior
	{
		public override int[] HandledBlocks => new int[] { 56, 57, 58 };

		public bool OpenCloseDoor(int x, int y, int z, bool open)
		{
			int value = SubsystemTerrain.Terrain.GetCellValue(x, y, z);
			SubsystemTerrain.ChangeCell(x, y, z, Terrain.MakeBlockValue(Terrain.ExtractContents(value), 0, DoorBlock.SetOpen(Terrain.ExtractData(value), open)));
			return true;
		}

		/// <summary>
		/// The stand-in has no electric circuits, so no door is ever connected to one.
		/// </summary>
		public bool IsDoorElectricallyConnected(int x, int y, int z) => false;
	}
}
