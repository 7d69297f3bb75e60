/*
 * Selection dialog listing every creative value that has a positive purchase price, filtered by
 * block category with the left and right arrows. Each row shows an icon, the name and both prices
 * from PriceListManager. Confirming a selection passes it to the handler and stores it as the
 * merchant's purchaseValue with purchaseCount reset to 1. It then returns to the merchant panel.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Engine;

namespace Game
{
	public class ItemListDialog : CanvasWidget
	{
		private Action<object> m_selectionHandler;

		public ButtonWidget ArrowLeftButton;

		public ButtonWidget ArrowRightButton;

		public ButtonWidget okButton;

		public ButtonWidget cancelButton;

		private LabelWidget NameType;

		private ListPanelWidget listWidget;

		private CanvasWidget contentWidget;

		/// <summary>
		/// Category position: -1 lists all blocks, and 0 to Categories.Count - 1 selects
		/// BlocksManager.Categories[index].
		/// </summary>
		private int index;

		private ComponentPlayer componentPlayer;

		private ComponentMiner miner;

		public ItemListDialog(Action<object> selectionHandler, ComponentPlayer c_componentPlayer, ComponentMiner c_miner)
		{
			m_selectionHandler = selectionHandler;
			componentPlayer = c_componentPlayer;
			miner = c_miner;
			XElement node = ContentManager.Get<XElement>("Widgets/ItemListDialog");
			LoadContents(this, node);
			NameType = base.Children.Find<LabelWidget>("NameType");
			listWidget = base.Children.Find<ListPanelWidget>("ListSelectionDialog.List");
			contentWidget = base.Children.Find<CanvasWidget>("ListSelectionDialog.Content");
			ArrowLeftButton = base.Children.Find<ButtonWidget>("ArrowLeftButton");
			ArrowRightButton = base.Children.Find<ButtonWidget>("ArrowRightButton");
			okButton = base.Children.Find<ButtonWidget>("OKButton");
			cancelButton = base.Children.Find<ButtonWidget>("CancelButton");
			// Rows are built per item value. Each row calls GetPrice twice, and each call reloads
			// and reparses the whole price list.
			listWidget.ItemWidgetFactory = delegate(object item)
			{
				int num = (int)item;
				XElement node2 = ContentManager.Get<XElement>("Widgets/RecipaediaItem");
				ContainerWidget containerWidget = (ContainerWidget)LoadWidget(this, node2, null);
				string displayName = BlocksManager.Blocks[Terrain.ExtractContents(num)].GetDisplayName(null, num);
				string text = displayName + " 购买价格:" + PriceListManager.GetPrice(num, 2) + ",出售价格:" + PriceListManager.GetPrice(num, 3);
				BlockIconWidget blockIconWidget = containerWidget.Children.Find<BlockIconWidget>("RecipaediaItem.Icon");
				blockIconWidget.Value = num;
				blockIconWidget.Size = new Vector2(50f, 50f);
				containerWidget.Children.Find<LabelWidget>("RecipaediaItem.Text").Text = text;
				return containerWidget;
			};
			UpdateList();
		}

		public override void Update()
		{
			ComponentMerchant componentMerchant = miner.Entity.FindComponent<ComponentMerchant>();
			// The arrows are enabled so that index stays between -1 and the last category.
			ArrowLeftButton.IsEnabled = index > -1;
			ArrowRightButton.IsEnabled = index < BlocksManager.Categories.Count - 1;
			if (okButton.IsClicked && listWidget.SelectedItem != null)
			{
				m_selectionHandler((int)listWidget.SelectedItem);
				componentMerchant.purchaseValue = (int)listWidget.SelectedItem;
				componentMerchant.purchaseCount = 1;
				Dismiss();
			}
			// OK with nothing selected acts like Cancel.
			if (cancelButton.IsClicked || (okButton.IsClicked && listWidget.SelectedItem == null))
			{
				Dismiss();
			}
			if (ArrowLeftButton.IsClicked)
			{
				index--;
				UpdateList();
			}
			if (ArrowRightButton.IsClicked)
			{
				index++;
				UpdateList();
			}
		}

		public void UpdateList()
		{
			string category = "全部";
			if (index != -1)
			{
				category = BlocksManager.Categories[index];
			}
			// Scroll goes back to the top because the item set changes with the category.
			listWidget.ScrollPosition = 0f;
			listWidget.ClearItems();
			foreach (Block block in BlocksManager.Blocks)
			{
				// The category is read once per block using its BlockIndex, so all creative values
				// of a block share that block's category.
				if (index != -1 && block.GetCategory(block.BlockIndex) != category)
				{
					continue;
				}
				foreach (int creativeValue in block.GetCreativeValues())
				{
					// Type 2 is the purchase price, so items without a positive purchase price are
					// hidden.
					if (PriceListManager.GetPrice(creativeValue, 2) > 0)
					{
						listWidget.AddItem(creativeValue);
					}
				}
			}
			NameType.Text = category;
		}

		public void Dismiss()
		{
			base.ParentWidget.Children.Remove(this);
			componentPlayer.ComponentGui.ModalPanelWidget = new MerchantWidget(componentPlayer, miner);
		}
	}
}
