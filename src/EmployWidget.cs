/*
 * Hire panel for a "Native" NPC, showing part of the player's inventory. On Employ it charges 250
 * of value 996 (waived in Creative), empties the NPC's inventory and switches its camp to
 * "Player". After that, OpenEntity shows the NPC inventory panel for it instead. The panel removes
 * itself after Employ or Cancel.
 */
using System.Xml.Linq;
using Engine;

namespace Game
{
	public class EmployWidget : CanvasWidget
	{
		private ComponentIntelligent ComponentIntelligent;

		private ComponentPlayer ComponentPlayer;

		private bool isCreative;

		private ComponentInventoryBase inventory;

		private GridPanelWidget m_inventoryGrid;

		public ButtonWidget employ;

		public ButtonWidget cancel;

		private LabelWidget name;

		private LabelWidget text1;

		private LabelWidget text2;

		public EmployWidget(ComponentPlayer player, ComponentIntelligent intelligent, string displayName, bool creative)
		{
			ComponentPlayer = player;
			ComponentIntelligent = intelligent;
			inventory = player.ComponentMiner.Entity.FindComponent<ComponentInventoryBase>();
			isCreative = creative;
			XElement node = ContentManager.Get<XElement>("Widgets/EmployWidget");
			LoadContents(this, node);
			m_inventoryGrid = base.Children.Find<GridPanelWidget>("InventoryGrid");
			employ = base.Children.Find<ButtonWidget>("Employ");
			cancel = base.Children.Find<ButtonWidget>("Cancel");
			name = base.Children.Find<LabelWidget>("ChestLabel");
			text1 = base.Children.Find<LabelWidget>("Text1");
			text2 = base.Children.Find<LabelWidget>("Text2");
			name.Text = "雇佣-" + displayName;
			// Slot widgets are bound from inventory slot 10 upward, row by row, so a 2-row by
			// 3-column grid would show slots 10 to 15.
			int num = 10;
			for (int i = 0; i < m_inventoryGrid.RowsCount; i++)
			{
				for (int j = 0; j < m_inventoryGrid.ColumnsCount; j++)
				{
					InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
					inventorySlotWidget.AssignInventorySlot(inventory, num++);
					m_inventoryGrid.Children.Add(inventorySlotWidget);
					m_inventoryGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
				}
			}
		}

		public override void Update()
		{
			if (employ.IsClicked)
			{
				// In Creative the charge still runs and removes whatever of value 996 the player
				// has, up to 250.
				if (BasicFunctions.GetItemCount(inventory, 996) >= 250 || isCreative)
				{
					BasicFunctions.RemoveItemFromInventory(inventory, 996, 250);
					BasicFunctions.ClearInventory(ComponentIntelligent.m_componentBody.Entity.FindComponent<ComponentNPCInventory>());
					ComponentIntelligent.camp = "Player";
					ComponentPlayer.ComponentGui.DisplaySmallMessage("雇佣成功", Color.White, blinking: true, playNotificationSound: true);
				}
				else
				{
					ComponentPlayer.ComponentGui.DisplaySmallMessage("钱不够了", Color.White, blinking: true, playNotificationSound: true);
				}
				// The panel closes on both outcomes, so after a failed hire it has to be opened
				// again.
				base.ParentWidget.Children.Remove(this);
			}
			if (cancel.IsClicked)
			{
				base.ParentWidget.Children.Remove(this);
			}
		}
	}
}
