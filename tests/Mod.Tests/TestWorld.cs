using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mod.Tests
{
	/// <summary>
	/// A flat world (ground top at y 63, bodies stand at 64) with the player at (0.5, 64, 0.5),
	/// made and driven as the host does.
	/// </summary>
	public class TestWorld
	{
		public Project Project;
		public ComponentPlayer Player;

		public TestWorld(TerrainGenerationMode mode = TerrainGenerationMode.FlatContinent, int seed = 0)
		{
			GameManager.Initialize();
			Project = GameManager.CreateWorld(new WorldSettings { TerrainGenerationMode = mode, Seed = seed });
			Player = GameManager.AddPlayer(Project, new Vector3(0.5f, 64f, 0.5f));
		}

		public T Get<T>() where T : class => Project.FindSubsystem<T>(true);

		public ComponentMiner Miner => Player.ComponentMiner;

		public ComponentInventoryBase Inventory => (ComponentInventoryBase)Miner.Inventory;

		public ComponentBody PlayerBody => Miner.ComponentCreature.ComponentBody;

		public Terrain Terrain => Get<Game.SubsystemTerrain>().Terrain;

		public void Run(float seconds) => GameManager.Run(Project, seconds);

		public void Step() => GameManager.Step(Project);

		public Entity Add(string template, Vector3 position) => GameManager.AddEntity(Project, template, position);

		/// <summary>
		/// Puts the stack in the slot and makes it the active one.
		/// </summary>
		public void Hold(int value, int count, int slot = 0)
		{
			Inventory.m_slots[slot].Value = value;
			Inventory.m_slots[slot].Count = count;
			Inventory.ActiveSlotIndex = slot;
		}

		/// <summary>
		/// A ray from the player's eyes toward a point.
		/// </summary>
		public Ray3 RayTo(Vector3 target)
		{
			Vector3 eye = Miner.ComponentCreature.ComponentCreatureModel.EyePosition;
			return new Ray3(eye, Vector3.Normalize(target - eye));
		}

		public T ModalWidget<T>() where T : Widget => Assert.IsType<T>(Player.ComponentGui.ModalPanelWidget);

		public int Count(int value) => Inventory.m_slots.Where(s => s.Value == value).Sum(s => s.Count);
	}
}
