/*
 * Covers block 994 as a dryer, with its ComponentDryer entity and DryerWidget, and rye block 174
 * dropping straw. PlaceDryer sets the block at (0, 64, -2) and expects exactly one entity in the
 * project to carry a ComponentDryer. The dryer turns Straw into 998 with data 3 over about 20 s
 * under open sky. Rain, a block overhead or empty inputs reset its progress, and removing the
 * block drops what it holds.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class DryerTests
	{
		/// <summary>
		/// Block 998 with data 2 is the input; the dried output is data 3.
		/// </summary>
		private static readonly int Straw = Terrain.MakeBlockValue(998, 0, 2);

		private static ComponentDryer PlaceDryer(TestWorld world)
		{
			world.Get<SubsystemTerrain>().ChangeCell(0, 64, -2, 994);
			// Single throws if placing the block made no dryer entity or more than one.
			return world.Project.Entities.Select(e => e.FindComponent<ComponentDryer>()).Single(d => d != null);
		}

		[Fact]
		public void J3_DryerDriesStrawInDaylightAndDropsItsItems()
		{
			TestWorld world = new TestWorld();
			ComponentDryer dryer = PlaceDryer(world);
			Assert.Equal(new Point3(0, 64, -2), dryer.point);
			Assert.True(world.Miner.Interact(world.RayTo(new Vector3(0.5f, 64.5f, -1.5f))));
			DryerWidget widget = world.ModalWidget<DryerWidget>();
			// The first slot of the dryer grid is the input slot.
			InventorySlotWidget input = widget.m_DryerGrid.Children.OfType<InventorySlotWidget>().First();
			input.Inventory.AddSlotItems(input.SlotIndex, Straw, 2);
			world.Run(10f);
			// Progress is about half after 10 s of a 20 s cycle.
			Assert.InRange(widget.m_progress.Value, 0.45f, 0.55f);
			world.Run(9.9f);
			Assert.Equal(0, dryer.GetSlotCount(3));
			world.Run(0.2f);
			Assert.Equal(Terrain.MakeBlockValue(998, 0, 3), dryer.GetSlotValue(3));
			// Between 19.9 s and 20.1 s, one of the two inputs in slot 0 becomes one output in
			// slot 3, and progress starts again near 0.
			Assert.Equal(new[] { 1, 1 }, new[] { dryer.GetSlotCount(0), dryer.GetSlotCount(3) });
			Assert.InRange(widget.m_progress.Value, 0f, 0.05f);
			world.Get<SubsystemTerrain>().ChangeCell(0, 64, -2, 0);
			world.Step();
			Assert.Null(world.Player.ComponentGui.ModalPanelWidget);
			Assert.DoesNotContain(dryer.Entity, world.Project.Entities);
			// Clearing the cell closes the widget, removes the entity and drops the remaining
			// input and then the output as pickables.
			Assert.Equal(new[] { Straw, Terrain.MakeBlockValue(998, 0, 3) }, world.Get<SubsystemPickables>().Pickables.Select(p => p.Value));
		}

		[Fact]
		public void J3_DryerTakesOnlyStrawNeedsOpenSkyAndRainOrEmptyInputsReset()
		{
			TestWorld world = new TestWorld();
			ComponentDryer dryer = PlaceDryer(world);
			Assert.Equal(1, ComponentInventoryBase.AcquireItems(dryer, Terrain.MakeBlockValue(998, 0, 3), 1));
			// AcquireItems returns the count not taken. The dried item is refused entirely (1 of 1
			// left over), and 120 of 130 straw fit, leaving 10, while output slot 3 stays empty.
			Assert.Equal(10, ComponentInventoryBase.AcquireItems(dryer, Straw, 130));
			Assert.Equal(0, dryer.GetSlotCount(3));
			world.Run(5f);
			Assert.True(dryer.progress > 0.2f);
			// Rain of 0.75 sets progress to exactly 0 within one step.
			world.Get<SubsystemWeather>().GlobalPrecipitationIntensity = 0.75f;
			world.Step();
			Assert.Equal(0f, dryer.progress);
			world.Get<SubsystemWeather>().GlobalPrecipitationIntensity = 0f;
			// A block of 3 two cells above the dryer keeps progress at 0; once it is removed,
			// drying resumes.
			world.Get<SubsystemTerrain>().ChangeCell(0, 66, -2, 3);
			world.Run(2f);
			Assert.Equal(0f, dryer.progress);
			world.Get<SubsystemTerrain>().ChangeCell(0, 66, -2, 0);
			world.Run(5f);
			Assert.True(dryer.progress > 0.2f);
			// Emptying all three input slots resets progress.
			for (int i = 0; i < 3; i++)
			{
				dryer.RemoveSlotItems(i, 40);
			}
			world.Step();
			Assert.Equal(0f, dryer.progress);
		}

		[Fact]
		public void J4_RipeRyeDropsZeroToTwoStraw()
		{
			TestWorld world = new TestWorld();
			SubsystemTerrain terrain = world.Get<SubsystemTerrain>();
			List<Pickable> pickables = world.Get<SubsystemPickables>().Pickables;
			HashSet<int> seen = new HashSet<int>();
			// Harvests ripe rye (data 7) up to 200 times, stopping once drops of 0, 1 and 2 have
			// each been seen.
			for (int i = 0; i < 200 && seen.Count < 3; i++)
			{
				int before = pickables.Count;
				terrain.ChangeCell(0, 64, -2, Terrain.MakeBlockValue(174, 0, 7));
				// Clearing the cell breaks the rye, and the break is what drops the items.
				terrain.ChangeCell(0, 64, -2, 0);
				seen.Add(pickables.Count - before);
			}
			Assert.Equal(new[] { 0, 1, 2 }, seen.OrderBy(n => n));
			Assert.All(pickables, p => Assert.Equal(Straw, p.Value));
			pickables.Clear();
			// Unripe rye of size 1 or 2 drops none.
			for (int i = 0; i < 20; i++)
			{
				// Alternates rye data between 1 and 2.
				terrain.ChangeCell(0, 64, -2, Terrain.MakeBlockValue(174, 0, 1 + i % 2));
				terrain.ChangeCell(0, 64, -2, 0);
			}
			Assert.Empty(pickables);
		}
	}
}
