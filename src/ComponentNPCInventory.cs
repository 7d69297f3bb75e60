/*
 * Chest inventory whose slots can be blocked. LockSlot (default -1, matching no slot) reports
 * capacity 0, and so does slot 12 while handing is true. SearchValueCount totals the counts of one
 * value.
 */
using Engine;
using TemplatesDatabase;

namespace Game
{
	public class ComponentNPCInventory : ComponentChest
	{
		public bool handing;
		public int LockSlot = -1;

		public override int GetSlotCapacity(int slotIndex, int value)
		{
			if (slotIndex != 12 || !handing)
			{
				if (slotIndex != LockSlot)
				{
					return base.GetSlotCapacity(slotIndex, value);
				}
			}
			return 0;
		}

		public int SearchValueCount(int value)
		{
			int result = 0;
			for (int i = 0; i < SlotsCount; i++)
			{
				if (GetSlotValue(i) == value)
				{
					result += m_slots[i].Count;
				}
			}
			return result;
		}
	}
}
