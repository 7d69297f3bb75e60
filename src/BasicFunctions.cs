/*
 * Slot-level helpers over m_slots that count, remove or wipe items by value; the hiring widget
 * uses them to charge value 996 and to empty the hired creature's inventory.
 */
namespace Game
{
	public static class BasicFunctions
	{
		public static void ClearInventory(ComponentInventoryBase inventory)
		{
			for (int i = 0; i < inventory.SlotsCount; i++)
			{
				inventory.m_slots[i].Count = 0;
				inventory.m_slots[i].Value = 0;
			}
		}

		public static int GetItemCount(ComponentInventoryBase inventory, int value)
		{
			int result = 0;
			for (int i = 0; i < inventory.SlotsCount; i++)
			{
				if (inventory.m_slots[i].Value == value)
				{
					result += inventory.m_slots[i].Count;
				}
			}
			return result;
		}

		public static void RemoveItemFromInventory(ComponentInventoryBase inventory, int value, int count)
		{
			for (int i = 0; i < inventory.SlotsCount; i++)
			{
				if (inventory.m_slots[i].Value == value)
				{
					if (inventory.m_slots[i].Count >= count)
					{
						inventory.m_slots[i].Count -= count;
						break;
					}
					// This slot holds fewer than are still needed, so take the whole slot and
					// carry the rest on. Needing 5 from slots of 3 then 4 leaves 0 and 2, and the
					// emptied slot keeps its Value.
					count -= inventory.m_slots[i].Count;
					inventory.m_slots[i].Count = 0;
				}
			}
		}
	}
}
