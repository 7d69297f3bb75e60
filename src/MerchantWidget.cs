/*
 * Runs a trading screen between the player and a merchant NPC. The NPC's ComponentNPCInventory
 * holds both trade slots: slot 0 takes what is offered and slot 1 receives the result, while a
 * grid shows the player's inventory from slot 10 on. Each Update works out which of Sell and Buy
 * are checked, fills the four labels with prompts and prices from PriceListManager, and passes
 * clicks on to the ComponentMerchant, which holds the remaining trades and the chosen item and
 * count.
 */
using Engine;
using System;
using System.Xml.Linq;
using GameEntitySystem;
using TemplatesDatabase;
using ui = Engine.Input;
using render = Engine.Graphics;
namespace Game
{
	public class MerchantWidget : CanvasWidget
	{
		private ComponentNPCInventory inventory2;
		private ComponentMiner m_componentMiner;
		/// <summary>
		/// Supplies times, purchaseValue and purchaseCount, which Update reads each frame and
		/// clears when slot 0 no longer holds value 996.
		/// </summary>
		private ComponentMerchant Merchant;
        private ComponentPlayer m_player;
        private GridPanelWidget m_inventoryGrid;
        private InventorySlotWidget interactSlot;
        private InventorySlotWidget resultSlot;
        public ButtonWidget sell;
        public ButtonWidget buy;
        public ButtonWidget count;
        private LabelWidget text1;
        private LabelWidget text2;
        private LabelWidget text3;
        private LabelWidget text4;
		public MerchantWidget(ComponentPlayer player, ComponentMiner componentMiner)
		{
            m_player = player;
			Merchant = componentMiner.Entity.FindComponent<ComponentMerchant>();
			ComponentInventoryBase componentInventory = player.ComponentMiner.Entity.FindComponent<ComponentInventoryBase>();
			inventory2 = componentMiner.Entity.FindComponent<ComponentNPCInventory>();
			m_componentMiner = componentMiner;
			XElement node = ContentManager.Get<XElement>("Widgets/MerchantWidget");
			LoadContents(this, node);
			m_inventoryGrid = Children.Find<GridPanelWidget>("InventoryGrid");
			interactSlot = Children.Find<InventorySlotWidget>("InteractSlot");
            resultSlot = Children.Find<InventorySlotWidget>("ResultSlot");
			sell = Children.Find<ButtonWidget>("Sell");
			buy = Children.Find<ButtonWidget>("Buy");
			count = Children.Find<ButtonWidget>("Count");
			text1 = Children.Find<LabelWidget>("Text1");
			text2 = Children.Find<LabelWidget>("Text2");
			text3 = Children.Find<LabelWidget>("Text3");
			text4 = Children.Find<LabelWidget>("Text4");
			int num = 10;
			for (int i = 0; i < m_inventoryGrid.RowsCount; i++)
			{
				for (int j = 0; j < m_inventoryGrid.ColumnsCount; j++)
				{
					InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
					inventorySlotWidget.AssignInventorySlot(componentInventory, num++);
					m_inventoryGrid.Children.Add(inventorySlotWidget);
					m_inventoryGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
				}
			}
			interactSlot.AssignInventorySlot(inventory2, 0);
            resultSlot.AssignInventorySlot(inventory2, 1);
		}

		public override void Update()
		{
            // Here IsChecked marks a button as unavailable: Sell is checked when no trades remain,
            // slot 0 is empty, or slot 1 holds something other than value 996.
            sell.IsChecked = (Merchant.times <= 0 || inventory2.m_slots[0].Count <= 0 || (inventory2.m_slots[1].Count != 0 && inventory2.m_slots[1].Value != 996));
            // Buy is checked under the same first two conditions, when slot 0 holds anything but
            // 996, or when slot 1 is occupied by something other than the chosen purchase.
            buy.IsChecked = (Merchant.times <= 0 || inventory2.m_slots[0].Count <= 0 || inventory2.m_slots[0].Value != 996 
                || (inventory2.m_slots[1].Count != 0 && inventory2.m_slots[1].Value != Merchant.purchaseValue));
			text4.Text = "x" + Merchant.purchaseCount.ToString();
			text3.Text = (Merchant.times > 0) ? ("今日剩余贸易次数:" + Merchant.times) : "今日贸易机会已用完，请明天再来";
			string itemName = BlocksManager.Blocks[Terrain.ExtractContents(inventory2.m_slots[0].Value)].GetDisplayName(null, inventory2.m_slots[0].Value);
			int sellPrice = PriceListManager.GetPrice(inventory2.m_slots[0].Value, 3);
            
            // Stays -1 when no item is chosen; every later use of it sits behind a purchaseValue >
            // 0 check.
            int purchasePrice = -1;
			if (Merchant.purchaseValue > 0)
			{
			    	purchasePrice = PriceListManager.GetPrice(Merchant.purchaseValue, 2);
            }
            // The choice is cleared whenever slot 0 stops holding value 996. purchasePrice was
            // already read this frame, so the cleared choice takes effect on the next Update.
            if (inventory2.m_slots[0].Value != 996 || inventory2.m_slots[0].Count <= 0)
			{
				Merchant.purchaseValue = 0;
				Merchant.purchaseCount = 0;
			}
            if (!buy.IsChecked)
			{
                if (Merchant.purchaseValue <= 0)
                {
                    text1.Text = "请点击'购买'选择物品";
                    text2.Text = string.Empty;
                }
                if (Merchant.purchaseValue > 0)
                {
                    text1.Text = "已选择的物品:" + BlocksManager.Blocks[Terrain.ExtractContents(Merchant.purchaseValue)].GetDisplayName(null, Merchant.purchaseValue);
                    // The total is count × unit price, compared with the stack count in slot 0.
                    // Buying 3 at price 4 needs 12, so a stack of 10 shows the shortfall text with
                    // the unit price and the total.
                    if (Merchant.purchaseCount * purchasePrice <= inventory2.m_slots[0].Count)
                    {
                        text2.Text = "共需" + Merchant.purchaseCount * purchasePrice + "银两";
                    }
                    else
                    {
                        text2.Text = "钱不够;单价" + purchasePrice + ";总价:" + Merchant.purchaseCount * purchasePrice;
                    }
                }
            }
			// When buying is unavailable, the labels describe selling instead: either the item in
			// slot 0 with a total of sellPrice × stack count, or a prompt when selling is
			// unavailable too.
			if (buy.IsChecked)
			{
                if (!sell.IsChecked)
                {
                    text1.Text = "卖出物品:" + itemName;
                    text2.Text = ((sellPrice > 0) ? ("合计:" + sellPrice * inventory2.m_slots[0].Count + "银两") : "这个物品无法卖给商人");
                }
                if (sell.IsChecked)
                {
                    text1.Text = "放入货币以进行购买";
                    text2.Text = "放入物品以卖出";
                    // Because sellPrice is zeroed, a Sell click in this state passes 0 to
                    // PlayerSell.
                    sellPrice = 0;
                }
			}
            if (sell.IsClicked)
			{
				Merchant.PlayerSell(sellPrice);
			}
			if (buy.IsClicked)
			{
				// A purchase goes ahead only when an item is chosen and slot 0 still holds 996.
				// The funds check repeats the one used for the label.
				if (Merchant.purchaseValue > 0 && inventory2.m_slots[0].Value == 996)
				{
                    if (Merchant.purchaseCount * purchasePrice > inventory2.m_slots[0].Count)
                    {
                        m_player.ComponentGui.DisplaySmallMessage("钱不够，无法购买", new Color(255, 255, 0), false, false);
                    }
                    else
                    {
                        Merchant.PlayerPurchase(purchasePrice);
                    }
				}
				else if (inventory2.m_slots[1].Count == 0)
				{
					m_player.ComponentGui.ModalPanelWidget = new ItemListDialog(delegate (object c)
						{
						}, m_player, m_componentMiner);
				}
			}
			if (count.IsClicked)
			{
				// A Count click replaces the modal panel with a CountEditDialog built for this
				// player and merchant.
				m_player.ComponentGui.ModalPanelWidget = new CountEditDialog(m_player, m_componentMiner);
			}
		}
	}
}
