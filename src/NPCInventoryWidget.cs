/*
 * Shows an NPC's inventory next to the player's and lets the player manage the item the NPC holds.
 * The grid and a separate slot are bound to the NPC's ComponentNPCInventory, whose last slot
 * stores an item, while slot 0 of the NPC entity's ComponentInventory is the item in hand. Update
 * swaps items between those two slots on Equip and Unload and toggles hunting for hunters on Edit.
 * It also sets the handing flag and the item label, and removes the widget once the NPC inventory
 * leaves the project.
 */
using Engine;
using System.Xml.Linq;
using GameEntitySystem;
using TemplatesDatabase;
using ui = Engine.Input;
using render = Engine.Graphics;
namespace Game
{
	public class NPCInventoryWidget : CanvasWidget
	{
		private ComponentNPCInventory m_componentNPCInventory;

		private ComponentMiner m_componentMiner;

		private ComponentPlayer m_componentPlayer;

		private SubsystemStrawBlockBehavior m_subsystemStrawBlockBehavior;

		private GridPanelWidget m_inventoryGrid;

		private GridPanelWidget m_chestGrid;

		private InventorySlotWidget m_npcSlot;

		public ButtonWidget equip;

		public ButtonWidget unload;

		public ButtonWidget edit;

		/// <summary>
		/// The last slot of the NPC inventory; with 16 slots it is slot 15.
		/// </summary>
		public int SlotIndex => m_componentNPCInventory.SlotsCount - 1;

		public NPCInventoryWidget(ComponentPlayer componentPlayer, ComponentMiner componentMiner, string name, SubsystemStrawBlockBehavior subsystemStrawBlockBehavior)
		{
            m_subsystemStrawBlockBehavior = subsystemStrawBlockBehavior;
			IInventory inventory = componentPlayer.ComponentMiner.Inventory;
			m_componentNPCInventory = componentMiner.Entity.FindComponent<ComponentNPCInventory>();
			m_componentPlayer = componentPlayer;
			m_componentMiner = componentMiner;
			XElement node = ContentManager.Get<XElement>("Widgets/NPCInventoryWidget");
			LoadContents(this, node);
			m_inventoryGrid = Children.Find<GridPanelWidget>("InventoryGrid");
			m_chestGrid = Children.Find<GridPanelWidget>("ChestGrid");
			m_npcSlot = Children.Find<InventorySlotWidget>("NPCSlot");
            equip = Children.Find<ButtonWidget>("EquipButton");
            unload = Children.Find<ButtonWidget>("UnloadButton");
            edit = Children.Find<ButtonWidget>("EditButton");
			Children.Find<LabelWidget>("ChestLabel").Text = name;
			// NPC slots are numbered row × ColumnsCount + column from 0; the player grid below
			// starts at slot 10.
			int num = 0;
			for (int i = 0; i < m_chestGrid.RowsCount; i++)
			{
				for (int j = 0; j < m_chestGrid.ColumnsCount; j++)
				{
					InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
					inventorySlotWidget.AssignInventorySlot(m_componentNPCInventory, num++);
					m_chestGrid.Children.Add(inventorySlotWidget);
					m_chestGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
				}
			}
			num = 10;
			for (int k = 0; k < m_inventoryGrid.RowsCount; k++)
			{
				for (int l = 0; l < m_inventoryGrid.ColumnsCount; l++)
				{
					InventorySlotWidget inventorySlotWidget2 = new InventorySlotWidget();
					inventorySlotWidget2.AssignInventorySlot(inventory, num++);
					m_inventoryGrid.Children.Add(inventorySlotWidget2);
					m_inventoryGrid.SetWidgetCell(inventorySlotWidget2, new Point2(l, k));
				}
			}
			// NPCSlot is bound to that last slot whatever the chest grid covers.
			m_npcSlot.AssignInventorySlot(m_componentNPCInventory, SlotIndex);
		}
		public override void Update()
		{
            // Both components are looked up on the NPC's entity on every call.
            ComponentInventory componentInventory = m_componentMiner.Entity.FindComponent<ComponentInventory>();
            ComponentIntelligent CI = m_componentMiner.Entity.FindComponent<ComponentIntelligent>();
            // For hunters, the Edit button's text shows the autoFindTarget state, "!" when on and
            // " 。" when off. Other NPCs keep the text from the layout.
            if (CI.isHunter)
            {
                if (CI.autoFindTarget)
                {
                    edit.Text = "!";
                }
                else
                {
                    edit.Text = " 。";
                }
            }
            // Any exception thrown below is caught and ignored, so a failure skips the remaining
            // steps of this frame's Update.
            try
            {
                if (!m_componentNPCInventory.IsAddedToProject)
                {
                    // Update goes on with the steps below for the rest of this frame after the
                    // removal.
                    ParentWidget.Children.Remove(this);
                }
                // Equip works only into an empty hand. The stored value and count are copied to
                // slot 0 and the stored slot is cleared, so the item never sits in both places.
                if (equip.IsClicked && componentInventory.m_slots[0].Value == 0)
                {
                    if (m_componentNPCInventory.m_slots[SlotIndex].Value != 0)
                    {
                        componentInventory.m_slots[0].Value = m_componentNPCInventory.m_slots[SlotIndex].Value;
                        componentInventory.m_slots[0].Count = m_componentNPCInventory.m_slots[SlotIndex].Count;

                        m_componentNPCInventory.m_slots[SlotIndex].Value = 0;
                        m_componentNPCInventory.m_slots[SlotIndex].Count = 0;
                    }
                }
                // Unload is the reverse. It works only when the stored slot's count is 0 and the
                // hand holds a value.
                if (unload.IsClicked && m_componentNPCInventory.m_slots[SlotIndex].Count == 0)
                {
                    if (componentInventory.m_slots[0].Value != 0)
                    {
                        m_componentNPCInventory.m_slots[SlotIndex].Value = componentInventory.m_slots[0].Value;
                        m_componentNPCInventory.m_slots[SlotIndex].Count = componentInventory.m_slots[0].Count;

                        componentInventory.m_slots[0].Value = 0;
                        componentInventory.m_slots[0].Count = 0;
                    }
                }
                if (edit.IsClicked)
                {
                    // For hunters Edit flips autoFindTarget and reports the new state; any other
                    // NPC only gets a message.
                    if (CI.isHunter)
                    {
                        if (CI.autoFindTarget)
                        {
                            CI.autoFindTarget = false;
                            m_componentPlayer.ComponentGui.DisplaySmallMessage("这个猎人现在不会主动狩猎", Color.White, false, false);
                        }
                        else
                        {
                            CI.autoFindTarget = true;
                            m_componentPlayer.ComponentGui.DisplaySmallMessage("这个猎人现在会主动狩猎", Color.White, false, false);
                        }
                    }
                    else
                    {
                        m_componentPlayer.ComponentGui.DisplaySmallMessage("村民交易系统正在开发中，敬请期待", Color.White, false, false);
                    }
                }
                // handing mirrors whether hand slot 0 holds a nonzero value.
                if (componentInventory.m_slots[0].Value != 0)
                {
                    m_componentNPCInventory.handing = true;
                }
                else
                {
                    m_componentNPCInventory.handing = false;
                }
                LabelWidget itemLabel = Children.Find<LabelWidget>("Item");
				// The name is looked up even for value 0, but an empty hand shows a single space.
				// Otherwise the label is the name, "x" and the count with no space, such as
				// "Namex3".
				string itemName = BlocksManager.Blocks[Terrain.ExtractContents(componentInventory.m_slots[0].Value)].GetDisplayName(null, componentInventory.m_slots[0].Value);
				if (componentInventory.m_slots[0].Value != 0)
				{
					itemLabel.Text = itemName + "x" + componentInventory.m_slots[0].Count;
				}
				if (componentInventory.m_slots[0].Value == 0)
				{
					itemLabel.Text = " ";
				}
				
            }
            catch
            {

            } 
		}
    }
}
