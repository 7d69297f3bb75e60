/*
 * Tests the screens opened by riding an NPC and pressing the inventory button: hiring for item
 * 996, managing a hired hunter's held item and hunting mode, and trading with a merchant by price
 * list. Ride adds the NPC, mounts it and presses the button. Press clicks a button and then steps
 * once, so the widget handles the click before the asserts read any state. The last test calls
 * PriceListManager.GetPrice and BasicFunctions.RemoveItemFromInventory directly.
 */
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class NpcScreenTests
	{
		private static void Press(TestWorld world, ButtonWidget button)
		{
			button.Click();
			// The click takes effect during the step, so results are only visible afterwards.
			world.Step();
		}

		/// <summary>
		/// Adds the NPC in front of the player, mounts it and presses the inventory button.
		/// </summary>
		private static Entity Ride(TestWorld world, string template, string camp = null)
		{
			Entity npc = world.Add(template, new Vector3(0.5f, 64f, -2.5f));
			// Here the hunter ridden with camp Player opens NPCInventoryWidget, while the vagrant
			// and the merchant, left unchanged, open EmployWidget and MerchantWidget.
			if (camp != null)
			{
				npc.FindComponent<ComponentIntelligent>().camp = camp;
			}
			world.Player.ComponentRider.StartMounting(npc.FindComponent<ComponentMount>());
			Press(world, world.Player.ComponentGui.m_inventoryButtonWidget);
			return npc;
		}

		[Fact]
		public void J19_EmployHiresANativeForSilver()
		{
			TestWorld world = new TestWorld();
			world.Hold(996, 100, 10);
			Entity npc = Ride(world, "Vagrant");
			ComponentIntelligent intelligent = npc.FindComponent<ComponentIntelligent>();
			Press(world, world.ModalWidget<EmployWidget>().employ);
			// With 100 of 996 held, hiring fails: the count is unchanged and camp stays Native.
			Assert.Equal("钱不够了", world.Player.ComponentGui.Messages.Last());
			Assert.Equal(100, world.Count(996));
			Assert.Equal("Native", intelligent.camp);
			// A failed hire also closes the screen.
			Assert.Null(world.Player.ComponentGui.ModalPanelWidget);
			world.Hold(996, 300, 10);
			// The first press after an opening only resets the button's state.
			Press(world, world.Player.ComponentGui.m_inventoryButtonWidget);
			Press(world, world.Player.ComponentGui.m_inventoryButtonWidget);
			ComponentNPCInventory npcInventory = npc.FindComponent<ComponentNPCInventory>();
			// Hiring clears this item from the NPC's own inventory, along with every other slot.
			npcInventory.m_slots[3].Value = 21;
			npcInventory.m_slots[3].Count = 4;
			Press(world, world.ModalWidget<EmployWidget>().employ);
			Assert.Equal("雇佣成功", world.Player.ComponentGui.Messages.Last());
			// Hiring costs 250: 300 were held and 50 remain.
			Assert.Equal(50, world.Count(996));
			Assert.Equal("Player", intelligent.camp);
			Assert.All(npcInventory.m_slots, s => Assert.Equal(0, s.Count));
		}

		[Fact]
		public void J20_NpcInventoryEquipsUnloadsAndSwitchesHunting()
		{
			TestWorld world = new TestWorld();
			Entity hunter = Ride(world, "Hunter", "Player");
			NPCInventoryWidget widget = world.ModalWidget<NPCInventoryWidget>();
			ComponentInventoryBase.Slot held = hunter.FindComponent<ComponentInventory>().m_slots[0];
			ComponentInventoryBase.Slot handOff = hunter.FindComponent<ComponentNPCInventory>().m_slots.Last();
			LabelWidget item = widget.Children.Find<LabelWidget>("Item");
			Assert.Equal("Bowx1", item.Text);
			Press(world, widget.unload);
			// Unload moves the held 191 to the NPC's last slot and empties the hand, and the item
			// label then shows a single space.
			Assert.Equal((191, 1, 0), (handOff.Value, handOff.Count, held.Value));
			Assert.Equal(" ", item.Text);
			handOff.Count = 3;
			Press(world, widget.equip);
			// Equip moves the whole stack back, leaving 3 in the hand and 0 in the last slot; the
			// label reads name x count.
			Assert.Equal((191, 3, 0), (held.Value, held.Count, handOff.Count));
			Assert.Equal("Bowx3", item.Text);
			ComponentIntelligent intelligent = hunter.FindComponent<ComponentIntelligent>();
			Press(world, widget.edit);
			Assert.False(intelligent.autoFindTarget);
			Press(world, widget.edit);
			// Edit toggles autoFindTarget: the first press turns it off, and the second turns it
			// back on and posts a message.
			Assert.True(intelligent.autoFindTarget);
			Assert.Equal("这个猎人现在会主动狩猎", world.Player.ComponentGui.Messages.Last());
		}

		[Fact]
		public void J21_MerchantSellsAndBuysByThePriceListSixTimesADay()
		{
			TestWorld world = new TestWorld();
			Entity npc = Ride(world, "WanderingMerchant");
			ComponentMerchant merchant = npc.FindComponent<ComponentMerchant>();
			ComponentInventoryBase.Slot interact = npc.FindComponent<ComponentNPCInventory>().m_slots[0];
			ComponentInventoryBase.Slot result = npc.FindComponent<ComponentNPCInventory>().m_slots[1];
			interact.Value = 998;
			interact.Count = 5;
			Press(world, world.ModalWidget<MerchantWidget>().sell);
			// Selling five of 998 pays 40 of 996 into the result slot, which matches GetPrice(998,
			// 3) = 8 each, and leaves times at 5.
			Assert.Equal((996, 40, 0, 5), (result.Value, result.Count, interact.Count, merchant.times));
			result.Count = 0;
			interact.Value = 996;
			interact.Count = 30;
			// With no item chosen, buy opens the item list dialog.
			Press(world, world.ModalWidget<MerchantWidget>().buy);
			// The list opens on the first category; one step left lists all of them, and a second
			// press there does nothing.
			Press(world, world.ModalWidget<ItemListDialog>().ArrowLeftButton);
			Press(world, world.ModalWidget<ItemListDialog>().ArrowLeftButton);
			ListPanelWidget list = world.ModalWidget<ItemListDialog>().Children.Find<ListPanelWidget>("ListSelectionDialog.List");
			// Each listed item has a price above 0 at index 2; 999 is listed and 997 is not.
			Assert.All(list.Items, i => Assert.True(PriceListManager.GetPrice((int)i, 2) > 0));
			Assert.Contains(999, list.Items);
			Assert.DoesNotContain(997, list.Items);
			list.SelectedItem = 999;
			Press(world, world.ModalWidget<ItemListDialog>().okButton);
			// Choosing an item sets the purchase count to 1.
			Assert.Equal((999, 1), (merchant.purchaseValue, merchant.purchaseCount));
			Press(world, world.ModalWidget<MerchantWidget>().count);
			CountEditDialog dialog = world.ModalWidget<CountEditDialog>();
			// A digit at 0 doesn't go down.
			Press(world, dialog.downButton3);
			Press(world, dialog.upButton3);
			Press(world, dialog.upButton4);
			Press(world, dialog.upButton4);
			Press(world, dialog.okButton);
			// One press up on digit 3 and two on digit 4 give 12, so digit 3 counts tens and digit
			// 4 counts units.
			Assert.Equal(12, merchant.purchaseCount);
			Press(world, world.ModalWidget<MerchantWidget>().buy);
			// 30 of 996 cannot pay for 12 items.
			Assert.Equal("钱不够，无法购买", world.Player.ComponentGui.Messages.Last());
			interact.Count = 100;
			Press(world, world.ModalWidget<MerchantWidget>().buy);
			// With 100 held, 12 of 999 cost 60, which is 5 each and leaves 40; times falls to 4.
			Assert.Equal((999, 12, 40, 4), (result.Value, result.Count, interact.Count, merchant.times));
			SubsystemTimeOfDay timeOfDay = world.Get<SubsystemTimeOfDay>();
			timeOfDay.TimeOfDayOffset = 0f;
			world.Step();
			// Offset 0 gives sky light under 0.1.
			Assert.True(world.Get<SubsystemSky>().SkyLightIntensity < 0.1f);
			timeOfDay.TimeOfDayOffset = 0.5f;
			world.Step();
			// Moving the offset to 0.5 and stepping restores times to 6.
			Assert.Equal(6, merchant.times);
			result.Count = 0;
			for (int i = 0; i < 7; i++)
			{
				interact.Value = 998;
				interact.Count = 1;
				Press(world, world.ModalWidget<MerchantWidget>().sell);
			}
			// Of seven single sales, the first six pay 8 each (48) and use up all six trades. The
			// seventh is refused, and its item stays in the slot.
			Assert.Equal((48, 1, 0), (result.Count, interact.Count, merchant.times));
		}

		[Fact]
		public void PricesAndSilverRemovalFollowTheirRules()
		{
			TestWorld world = new TestWorld();
			// The second argument selects the price, so 998 gives 12 at index 2 and 8 at index 3.
			// Data matters: 40 with data 7 has a price of 20, while 998 with data 10 has none, and
			// index 4 gives 0.
			Assert.Equal(12, PriceListManager.GetPrice(998, 2));
			Assert.Equal(8, PriceListManager.GetPrice(998, 3));
			Assert.Equal(20, PriceListManager.GetPrice(Terrain.MakeBlockValue(40, 0, 7), 2));
			Assert.Equal(0, PriceListManager.GetPrice(Terrain.MakeBlockValue(998, 0, 10), 2));
			Assert.Equal(0, PriceListManager.GetPrice(998, 4));
			Assert.Equal(0, PriceListManager.GetPrice(997, 3));
			world.Hold(996, 3, 10);
			world.Hold(996, 5, 11);
			BasicFunctions.RemoveItemFromInventory(world.Inventory, 996, 4);
			// Removing 4 of 996 takes all 3 from slot 10 and 1 from slot 11, leaving counts of 0
			// and 4.
			Assert.Equal((0, 4), (world.Inventory.m_slots[10].Count, world.Inventory.m_slots[11].Count));
		}
	}
}
