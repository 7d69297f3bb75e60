/*
 * Defines carpenter recipes as a 16-entry grid of crafting-id strings, and checks or carries out
 * crafting against a miner's inventory. GetRecipe builds a fresh recipe for a result value.
 * IsCraftingEnable turns that recipe's ingredients into block values through GetIngredientValue
 * and checks each value's total with SearchItem. When execute is set, it also removes the
 * ingredients, gives the result and drops any remains as pickables.
 */
using System.Collections.Generic;
using Engine;

namespace Game
{
	public class CarpenterRecipe
	{
		public const int MaxSize = 4;

		public int ResultValue;

		public int ResultCount;

		/// <summary>
		/// Block value and number of extra items that crafting spawns as separate one-item
		/// pickables, besides the result.
		/// </summary>
		public int RemainsValue;

		public int RemainsCount;

		public float RequiredPlayerLevel;

		/// <summary>
		/// Crafting ids laid out in 16 slots; string.Empty marks an empty slot, which
		/// GetIngredientValue maps to value 0.
		/// </summary>
		public string[] Ingredients = new string[16];
	}

	public static class CarpenterRecipesManager
	{
		public static List<CarpenterRecipe> m_recipes = new List<CarpenterRecipe>();

		/// <summary>
		/// Builds a new recipe on every call. A value with no matching branch yields ResultValue 0,
		/// ResultCount 0 and an ingredient array of 16 null entries.
		/// </summary>
		public static CarpenterRecipe GetRecipe(int value)
		{
			CarpenterRecipe carpenterRecipe = new CarpenterRecipe
			{
				ResultValue = 0,
				ResultCount = 0,
				RemainsValue = 0,
				RemainsCount = 0,
				RequiredPlayerLevel = 0f,
				Ingredients = new string[16]
			};
			// The branches are separate ifs, but their values all differ, so at most one of them
			// fills the recipe.
			if (value == 1000)
			{
				carpenterRecipe.ResultValue = value;
				carpenterRecipe.ResultCount = 1;
				carpenterRecipe.RemainsValue = 0;
				carpenterRecipe.RemainsCount = 0;
				carpenterRecipe.RequiredPlayerLevel = 0f;
				carpenterRecipe.Ingredients = new string[16]
				{
					string.Empty,
					"ironingot",
					string.Empty,
					string.Empty,
					string.Empty,
					"ironingot",
					string.Empty,
					string.Empty,
					"planks",
					"ironingot",
					"planks",
					string.Empty,
					string.Empty,
					"stick",
					string.Empty,
					string.Empty
				};
			}
			// Besides the result, this recipe makes crafting drop ten extra pickables of value 90.
			if (value == 1001)
			{
				carpenterRecipe.ResultValue = value;
				carpenterRecipe.ResultCount = 1;
				carpenterRecipe.RemainsValue = 90;
				carpenterRecipe.RemainsCount = 10;
				carpenterRecipe.RequiredPlayerLevel = 0f;
				carpenterRecipe.Ingredients = new string[16]
				{
					"magmabucket",
					"magmabucket",
					"magmabucket",
					string.Empty,
					"magmabucket",
					"ironsword",
					"magmabucket",
					string.Empty,
					"magmabucket",
					"ironsword",
					"magmabucket",
					string.Empty,
					"magmabucket",
					"magmabucket",
					"magmabucket",
					string.Empty
				};
			}
			if (value == 1009)
			{
				carpenterRecipe.ResultValue = value;
				carpenterRecipe.ResultCount = 1;
				carpenterRecipe.RemainsValue = 0;
				carpenterRecipe.RemainsCount = 0;
				carpenterRecipe.RequiredPlayerLevel = 0f;
				carpenterRecipe.Ingredients = new string[16]
				{
					"canvas",
					"stick",
					"stick",
					"canvas",
					"canvas",
					"stick",
					"stick",
					"canvas",
					"planks",
					"stick",
					"stick",
					"planks",
					"planks",
					"planks",
					"planks",
					"planks"
				};
			}
			if (value == 1008)
			{
				carpenterRecipe.ResultValue = value;
				carpenterRecipe.ResultCount = 1;
				carpenterRecipe.RemainsValue = 0;
				carpenterRecipe.RemainsCount = 0;
				carpenterRecipe.RequiredPlayerLevel = 0f;
				carpenterRecipe.Ingredients = new string[16]
				{
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					"copperingot",
					"ironingot",
					"ironingot",
					"copperingot",
					"cobblestone",
					"cobblestone",
					"cobblestone",
					"cobblestone",
					"planks",
					string.Empty,
					string.Empty,
					"planks"
				};
			}
			if (value == 1004)
			{
				carpenterRecipe.ResultValue = value;
				carpenterRecipe.ResultCount = 1;
				carpenterRecipe.RemainsValue = 0;
				carpenterRecipe.RemainsCount = 0;
				carpenterRecipe.RequiredPlayerLevel = 0f;
				carpenterRecipe.Ingredients = new string[16]
				{
					"planks",
					"planks",
					"stick",
					"stick",
					"planks",
					string.Empty,
					string.Empty,
					string.Empty,
					"stick",
					string.Empty,
					string.Empty,
					string.Empty,
					"stick",
					string.Empty,
					string.Empty,
					string.Empty
				};
			}
			return carpenterRecipe;
		}

		/// <summary>
		/// Returns whether the inventory holds every ingredient in the needed quantity. With
		/// execute false nothing is changed, so the call works as a pure availability test; with
		/// true it also consumes the ingredients and hands out the result.
		/// </summary>
		public static bool IsCraftingEnable(SubsystemPickables subsystemPickables, int value, ComponentMiner miner, bool execute)
		{
			ComponentInventory componentInventory = miner.Entity.FindComponent<ComponentInventory>();
			CarpenterRecipe recipe = GetRecipe(value);
			List<int> list = new List<int>();
			for (int i = 0; i < 16; i++)
			{
				list.Add(GetIngredientValue(recipe.Ingredients[i]));
			}
			// For each grid entry, counts how many entries share its value. For example, three
			// "planks" entries need at least three matching items summed over all slots. A
			// repeated value is checked again with the same count, which gives the same answer.
			foreach (int item in list)
			{
				int required = 0;
				foreach (int other in list)
				{
					if (other == item)
					{
						required++;
					}
				}
				// SearchItem accepts value 0 outright, so empty cells and unresolved ids never
				// block crafting.
				if (!SearchItem(item, required, componentInventory))
				{
					return false;
				}
			}
			if (execute)
			{
				// Takes one item per grid entry from the first slot that holds that value with a
				// positive count, so three planks entries may draw from one slot or from several.
				foreach (int ingredient in list)
				{
					for (int j = 0; j < componentInventory.SlotsCount; j++)
					{
						if (componentInventory.m_slots[j].Value == ingredient && componentInventory.m_slots[j].Count > 0)
						{
							componentInventory.m_slots[j].Count--;
							break;
						}
					}
				}
				// What of the result doesn't fit in the inventory is dropped with the remains.
				int remaining = ComponentInventoryBase.AcquireItems(componentInventory, recipe.ResultValue, recipe.ResultCount);
				if (remaining > 0)
				{
					subsystemPickables.AddPickable(recipe.ResultValue, remaining, miner.ComponentCreature.ComponentBody.Position + new Vector3(0f, 1f, 0f));
				}
				// Remains are spawned as one pickable per item, one unit above the miner's body
				// position.
				for (int k = 0; k < recipe.RemainsCount; k++)
				{
					subsystemPickables.AddPickable(recipe.RemainsValue, 1, miner.ComponentCreature.ComponentBody.Position + new Vector3(0f, 1f, 0f));
				}
			}
			return true;
		}

		/// <summary>
		/// Sums Count over every slot holding value and compares the sum with count. A zero or
		/// negative count, or value 0, is always reported as satisfied.
		/// </summary>
		public static bool SearchItem(int value, int count, ComponentInventory inventory)
		{
			if (count <= 0 || value == 0)
			{
				return true;
			}
			int total = 0;
			for (int i = 0; i < inventory.SlotsCount; i++)
			{
				if (inventory.m_slots[i].Value == value)
				{
					total += inventory.m_slots[i].Count;
				}
			}
			return total >= count;
		}

		/// <summary>
		/// Maps a crafting id to the BlockIndex of the first non-null block found for it. An empty
		/// string or no match gives 0, which SearchItem then treats as no requirement.
		/// </summary>
		public static int GetIngredientValue(string ingredient)
		{
			if (ingredient == string.Empty)
			{
				return 0;
			}
			Block[] array = BlocksManager.FindBlocksByCraftingId(ingredient);
			if (array.Length > 0)
			{
				foreach (Block block in array)
				{
					if (block != null)
					{
						return block.BlockIndex;
					}
				}
			}
			return 0;
		}
	}
}
