/*
 * Drives a merchant creature's daily trade allowance (times), which is reset once each dawn. Sell
 * and purchase move stacks from slot 0 to slot 1 of its NPC inventory, and value 996 serves as the
 * payment item. Slot 1 has its capacity forced to zero every frame, so trade results land there
 * only through these methods. purchaseValue and purchaseCount are set by the item list and count
 * dialogs and are not saved.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentMerchant : ComponentBehavior, IUpdateable
	{
		private ComponentMiner m_componentMiner;
		private ComponentInventory inventory;
		private ComponentNPCInventory inventory2;
		private SubsystemTimeOfDay timeOfDay;
		public SubsystemSky m_subsystemSky;
		public int purchaseValue;

		public int purchaseCount;

		public int times;

		public bool todayHasUpdated;

		private Random m_random = new Random();

		public UpdateOrder UpdateOrder
		{
			get
			{
				return UpdateOrder.Default;
			}
		}

		public override float ImportanceLevel
		{
			get
			{
				return 0f;
			}
		}

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			m_componentMiner = base.Entity.FindComponent<ComponentMiner>(true);
			inventory = base.Entity.FindComponent<ComponentInventory>(true);
			inventory2 = base.Entity.FindComponent<ComponentNPCInventory>(true);
			timeOfDay = base.Project.FindSubsystem<SubsystemTimeOfDay>(true);
			m_subsystemSky = base.Project.FindSubsystem<SubsystemSky>(true);
			purchaseValue = 0;
			purchaseCount = 0;
			times = valuesDictionary.GetValue<int>("Times");
			todayHasUpdated = valuesDictionary.GetValue<bool>("TodayHasUpdated");
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			valuesDictionary.SetValue<int>("Times", times);
			valuesDictionary.SetValue<bool>("TodayHasUpdated", todayHasUpdated);
		}

		public void Update(float dt)
		{
			// The allowance resets when sky light rises above 0.25. It is re-armed only after
			// light falls below 0.1, so brightness wobbling between the two cannot reset it twice
			// in one day.
			if (timeOfDay.TimeOfDayEnabled && m_subsystemSky.SkyLightIntensity > 0.25f && !todayHasUpdated)
			{
				UpdateTimes();
				todayHasUpdated = true;
			}
			if (m_subsystemSky.SkyLightIntensity < 0.1f)
			{
				todayHasUpdated = false;
			}
			if (inventory2 != null)
			{
				inventory2.LockSlot = 1;
			}
			if (m_componentMiner != null)
			{
				ComponentModel componentModel = m_componentMiner.Entity.FindComponent<ComponentModel>();
				// Every bone that currently has a transform is scaled by 3 on each Update call;
				// bones without one are set to null.
				for (int i = 0; i < componentModel.m_model.Bones.Count; i++)
				{
					Matrix? boneTransform = componentModel.GetBoneTransform(i);
					componentModel.SetBoneTransform(i, boneTransform.HasValue ? boneTransform.Value * Matrix.CreateScale(3f) : null);
				}
			}
		}

		public void PlayerSell(int sellPrice)
		{
			if (sellPrice <= 0 || times <= 0)
			{
				return;
			}
			if (inventory2.m_slots[0].Count > 0)
			{
				inventory2.m_slots[1].Value = 996;
				// Pays slot 0 count × sellPrice into slot 1. For example, 4 items at price 3 add
				// 12 of value 996 and use up one trade.
				inventory2.m_slots[1].Count += inventory2.m_slots[0].Count * sellPrice;
				inventory2.m_slots[0].Count = 0;
				times--;
			}
		}

		public void PlayerPurchase(int price)
		{
			if (times <= 0 || purchaseValue <= 0 || purchaseCount <= 0 || price <= 0)
			{
				return;
			}
			if (inventory2.m_slots[0].Value == 996 && inventory2.m_slots[0].Count > 0)
			{
				inventory2.m_slots[1].Value = purchaseValue;
				inventory2.m_slots[1].Count += purchaseCount;
				// Charges purchaseCount × price from slot 0; for example, 5 items at price 2
				// removes 10.
				inventory2.RemoveSlotItems(0, purchaseCount * price);
				times--;
			}
		}

		public void UpdateTimes()
		{
			times = 6;
		}
	}
}
