/*
 * Exercises carpenter table block 995 and CarpenterRecipesManager: opening the table's widget,
 * listing and laying out a recipe, and crafting from what the player's inventory holds. Give fills
 * slots from value and count pairs. Craft calls IsCraftingEnable directly with the world's
 * pickables and the player's miner, without going through the widget. The asserts show that
 * ingredients are counted across all slots, that leftover containers drop as pickables, and that
 * the result drops beside the player when no slot is free for it.
 */
using System.Linq;
using Engine;
using Game;
using Xunit;

namespace Mod.Tests
{
	public class CarpenterTests
	{
		/// <summary>
		/// Arguments come in value, count pairs, and the pair at index i goes to slot i / 2, so
		/// Give(w, 21, 2, 40, 3) puts two of 21 in slot 0 and three of 40 in slot 1.
		/// </summary>
		private static void Give(TestWorld world, params int[] valueCounts)
		{
			for (int i = 0; i < valueCounts.Length; i += 2)
			{
				world.Hold(valueCounts[i], valueCounts[i + 1], i / 2);
			}
		}

		/// <summary>
		/// Returns whether crafting succeeded; the later asserts show that a success also changes
		/// the inventory.
		/// </summary>
		private static bool Craft(TestWorld world, int value) => CarpenterRecipesManager.IsCraftingEnable(world.Get<SubsystemPickables>(), value, world.Miner, true);

		[Fact]
		public void J2_CarpenterTableCraftsTheSelectedItem()
		{
			TestWorld world = new TestWorld();
			// The table sits one block in front of the player, and the ray below aims at its face
			// at z = -1.5.
			world.Get<SubsystemTerrain>().ChangeCell(0, 64, -2, 995);
			Give(world, 21, 2, 40, 3, 23, 1);
			Assert.True(world.Miner.Interact(world.RayTo(new Vector3(0.5f, 64.5f, -1.5f))));
			CarpenterTableWidget widget = world.ModalWidget<CarpenterTableWidget>();
			ListPanelWidget list = widget.Children.Find<ListPanelWidget>("List");
			Assert.Equal(new[] { 1000, 1001, 1004, 1008, 1009 }, list.Items.Cast<int>());
			list.SelectedItem = 1000;
			// A step lets the widget react to the selection before the slot grid is read.
			world.Step();
			string[] grid = widget.Children.Find<GridPanelWidget>("SlotsGrid").Children.OfType<CraftingRecipeSlotWidget>().Select(s => s.Ingredient).ToArray();
			// Sixteen cells are joined by commas, with empty cells as empty strings. The recipe
			// needs three ironingot, two planks and one stick, which uses up all of the 2 + 3 + 1
			// items given above.
			Assert.Equal(",ironingot,,,,ironingot,,,planks,ironingot,planks,,,stick,,", string.Join(",", grid));
			widget.ok.Click();
			world.Step();
			Assert.Equal(1, world.Count(1000));
			Assert.Equal(0, world.Count(21) + world.Count(40) + world.Count(23));
			Assert.Contains("已经收进背包", world.Player.ComponentGui.Messages.Last());
			world.Hold(21, 2, 5);
			world.Hold(40, 3, 6);
			// Only 21 and 40 are refilled, so with no 23 left the second click fails and the
			// counts stay at one 1000, two of 21 and three of 40.
			widget.ok.Click();
			world.Step();
			Assert.Equal("材料不够，无法制作", world.Player.ComponentGui.Messages.Last());
			Assert.Equal(new[] { 1, 2, 3 }, new[] { world.Count(1000), world.Count(21), world.Count(40) });
		}

		[Fact]
		public void J2_CraftingRulesCountIngredientsDropRemainsAndNeedRoom()
		{
			TestWorld world = new TestWorld();
			// Three iron ingots are needed, from any slots; the ten empty cells need nothing.
			Give(world, 21, 2, 23, 1, 40, 2);
			// Only two of 40 are held, so the craft fails and produces nothing.
			Assert.False(Craft(world, 1000));
			Assert.Equal(0, world.Count(1000));
			// A third 40 in another slot makes the total 3, because counts add up across slots.
			world.Hold(40, 1, 3);
			Assert.True(Craft(world, 1000));
			Assert.Equal(1, world.Count(1000));
			// The crafted item is the only thing left in the whole inventory.
			Assert.Equal(1, world.Inventory.m_slots.Sum(s => s.Count));
			// The fire sword takes ten magma buckets and two iron swords and leaves ten empty buckets.
			world.Hold(1000, 1, 1);
			// Ten of 93, one in each of slots 2 to 11, next to the 1000 held in slot 0 and the one
			// put in slot 1.
			for (int i = 2; i < 12; i++)
			{
				world.Hold(93, 1, i);
			}
			Assert.True(Craft(world, 1001));
			Assert.Equal(new[] { 1, 0, 0 }, new[] { world.Count(1001), world.Count(1000), world.Count(93) });
			Pickable[] remains = world.Get<SubsystemPickables>().Pickables.ToArray();
			Assert.Equal(10, remains.Length);
			// Each consumed 93 leaves one pickable of value 90 within 2 units of the player, ten
			// in all.
			Assert.All(remains, p => Assert.True(p.Value == 90 && p.Count == 1 && Vector3.Distance(p.Position, world.PlayerBody.Position) < 2f));
			// With every slot still full after the ingredients are taken, the sword is dropped beside
			// the player.
			for (int i = 0; i < world.Inventory.SlotsCount; i++)
			{
				// Every slot gets forty of 3. Give then puts more than the recipe needs in slots 0
				// to 2 (3 against 2, 2 against 1, 4 against 3), so each of these keeps one unit
				// and no slot empties.
				world.Hold(3, 40, i);
			}
			Give(world, 21, 3, 23, 2, 40, 4);
			// The return value is not checked; the result is looked for among the pickables
			// instead.
			Craft(world, 1000);
			Assert.Equal(0, world.Count(1000));
			Assert.Single(world.Get<SubsystemPickables>().Pickables, p => p.Value == 1000 && Vector3.Distance(p.Position, world.PlayerBody.Position) < 2f);
		}
	}
}
