/*
 * Checks that a new world carries the mod: its block behaviour subsystems by full type name, its
 * terrain subsystem type, the player's vehicle control and its blocks. Then 3 s of running must
 * reach game time 3 with the player still standing at y 64.
 */
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class WorldTests
	{
		[Fact]
		public void J1_ModLoadsIntoAWorldThatRuns()
		{
			TestWorld world = new TestWorld();
			string[] subsystems = world.Project.Subsystems.Select(s => s.GetType().FullName).ToArray();
			foreach (string name in new[] { "Air", "CarpenterTable", "Cutter", "Dryer", "FireSword", "NCFodder", "NewBullet", "Spawner", "Straw", "ThunderSword", "Vehicles", "NewCraftingTable", "NewFurnace" })
			{
				Assert.Contains("Game.Subsystem" + name + "BlockBehavior", subsystems);
			}
			Assert.IsType<Structures.SubsystemTerrain>(world.Get<Game.SubsystemTerrain>());
			Assert.NotNull(world.Player.Entity.FindComponent<ComponentVehicleControl>());
			Assert.IsType<NCItemsBlock>(BlocksManager.Blocks[998]);
			Assert.Equal(1000, BlocksManager.FindBlocksByCraftingId("ironsword").Single().BlockIndex);
			world.Run(3f);
			Assert.Equal(3.0, world.Get<SubsystemTime>().GameTime, 3);
			Assert.Equal(64f, world.PlayerBody.Position.Y);
		}
	}
}
