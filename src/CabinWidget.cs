/*
 * Builds a chest-style screen from a named widget layout, with one grid of slots bound to the
 * chest component and one bound to the given inventory, and the chest's name in the label. Once
 * the chest leaves the project, the widget removes itself from its parent.
 */
using Engine;
using System.Collections.Generic;
using System.Xml.Linq;
using GameEntitySystem;
using TemplatesDatabase;
using ui = Engine.Input;
using render = Engine.Graphics;
namespace Game
{
	public class CabinWidget : CanvasWidget
	{
		private ComponentChest m_componentChest;

		private GridPanelWidget m_inventoryGrid;

		private GridPanelWidget m_chestGrid;

		public CabinWidget(IInventory inventory, ComponentChest componentChest, string name, string widget)
		{
			m_componentChest = componentChest;
			XElement node = ContentManager.Get<XElement>(widget);
			LoadContents(this, node);
			m_inventoryGrid = Children.Find<GridPanelWidget>("InventoryGrid");
			m_chestGrid = Children.Find<GridPanelWidget>("ChestGrid");
			Children.Find<LabelWidget>("ChestLabel").Text = name;
			// Chest slots are numbered row by row from 0, so a cell shows slot row × ColumnsCount
			// + column; with 4 columns, column 1 of row 2 shows slot 9.
			int num = 0;
			for (int i = 0; i < m_chestGrid.RowsCount; i++)
			{
				for (int j = 0; j < m_chestGrid.ColumnsCount; j++)
				{
					InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
					inventorySlotWidget.AssignInventorySlot(componentChest, num++);
					m_chestGrid.Children.Add(inventorySlotWidget);
					m_chestGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
				}
			}
			// The inventory grid starts at slot 10, so slots below 10 do not appear in this grid.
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
		}

		public override void Update()
		{
			if (!m_componentChest.IsAddedToProject)
			{
				ParentWidget.Children.Remove(this);
			}
		}
	}
}
