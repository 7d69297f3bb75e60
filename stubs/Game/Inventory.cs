// Stands in for the host game's inventories: slots of value and count, stacking by the block's
// MaxStacking, and dropping to pickables.
using System.Collections.Generic;
using System.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public interface IInventory
	{
		int ActiveSlotIndex { get; set; }

		int SlotsCount { get; }

		int GetSlotValue(int slotIndex);

		int GetSlotCount(int slotIndex);

		int GetSlotCapacity(int slotIndex, int value);

		int RemoveSlotItems(int slotIndex, int count);

		void AddSlotItems(int slotIndex, int value, int count);

		void DropAllItems(Vector3 position);
	}

	public class ComponentInventoryBase : Component, IInventory
	{
		public class Slot
		{
			public int Value;
			public int Count;
		}

		public List<Slot> m_slots = new List<Slot>();

		public int ActiveSlotIndex { get; set; }

		public int SlotsCount => m_slots.Count;

		/// <summary>
		/// Slots are saved as "value:count" pairs separated by ';'.
		/// </summary>
		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			int slotsCount = valuesDictionary.GetValue<int>("SlotsCount");
			string[] saved = valuesDictionary.GetValue("Slots", string.Empty).Split(';');
			for (int i = 0; i < slotsCount; i++)
			{
				string[] pair = i < saved.Length && saved[i].Length > 0 ? saved[i].Split(':') : new[] { "0", "0" };
				m_slots.Add(new Slot { Value = int.Parse(pair[0]), Count = int.Parse(pair[1]) });
			}
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			valuesDictionary.SetValue("Slots", string.Join(";", m_slots.Select(s => s.Value + ":" + s.Count)));
		}

		public int GetSlotValue(int slotIndex) => GetSlotCount(slotIndex) > 0 ? m_slots[slotIndex].Value : 0;

		public int GetSlotCount(int slotIndex) => slotIndex >= 0 && slotIndex < SlotsCount ? m_slots[slotIndex].Count : 0;

		public virtual int GetSlotCapacity(int slotIndex, int value) => slotIndex >= 0 && slotIndex < SlotsCount ? BlocksManager.Blocks[Terrain.ExtractContents(value)].MaxStacking : 0;

		/// <summary>
		/// Returns how many were removed; an emptied slot's value is cleared.
		/// </summary>
		public int RemoveSlotItems(int slotIndex, int count)
		{
			Slot slot = m_slots[slotIndex];
			int removed = System.Math.Min(count, slot.Count);
			slot.Count -= removed;
			if (slot.Count == 0)
			{
				slot.Value = 0;
			}
			return removed;
		}

		public void AddSlotItems(int slotIndex, int value, int count)
		{
			// This stub writes the value and adds the count without checking them. The host game's
			// class throws when the slot already holds a different value or when the count would
			// go over the slot's capacity.
			m_slots[slotIndex].Value = value;
			m_slots[slotIndex].Count += count;
		}

		public void DropAllItems(Vector3 position)
		{
			SubsystemPickables pickables = Project.FindSubsystem<SubsystemPickables>(true);
			foreach (Slot slot in m_slots.Where(s => s.Count > 0))
			{
				pickables.AddPickable(slot.Value, slot.Count, position);
				slot.Value = 0;
				slot.Count = 0;
			}
		}

		/// <summary>
		/// A slot already holding the value with room left, else an empty slot that takes it; -1 if
		/// none.
		/// </summary>
		public static int FindAcquireSlotForItem(IInventory inventory, int value)
		{
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < inventory.SlotsCount; i++)
				{
					int count = inventory.GetSlotCount(i);
					bool fits = pass == 0 ? count > 0 && inventory.GetSlotValue(i) == value : count == 0;
					if (fits && count < inventory.GetSlotCapacity(i, value))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns how many did not fit.
		/// </summary>
		public static int AcquireItems(IInventory inventory, int value, int count)
		{
			int slot;
			while (count > 0 && (slot = FindAcquireSlotForItem(inventory, value)) >= 0)
			{
				int n = System.Math.Min(count, inventory.GetSlotCapacity(slot, value) - inventory.GetSlotCount(slot));
				inventory.AddSlotItems(slot, value, n);
				count -= n;
			}
			return count;
		}
	}

	public class ComponentInventory : ComponentInventoryBase
	{
	}

	public class ComponentChest : ComponentInventoryBase
	{
	}
}
