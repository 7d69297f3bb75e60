/*
 * Builds the dryer's modal panel: the player's inventory grid, three dryer input slots, the result
 * slot and a progress bar. The constructor binds each slot widget to its inventory once. Update
 * only mirrors the dryer's progress and removes the panel when the dryer entity leaves the
 * project.
 */
using System;
using System.Xml.Linq;
using Engine;
using Engine.Graphics;
using Engine.Input;
using TemplatesDatabase;

namespace Game
{
    public class DryerWidget : CanvasWidget
    {
    	public DryerWidget(IInventory inventory, ComponentDryer componentDryer)
    	{
    		this.m_componentDryer = componentDryer;
    		XElement node = ContentManager.Get<XElement>("Widgets/DryerWidget");
    		LoadContents(this, node);
    		this.m_inventoryGrid = Children.Find<GridPanelWidget>("InventoryGrid");
    		this.m_DryerGrid = Children.Find<GridPanelWidget>("DryerGrid");
    		this.m_progress = Children.Find<ValueBarWidget>("Progress");
    		this.m_resultSlot = Children.Find<InventorySlotWidget>("ResultSlot");
    		// Player slots start at index 10; for example, a grid of 3 rows and 6 columns binds
    		// slots 10 through 27, row by row.
    		int num = 10;
    		for (int i = 0; i < this.m_inventoryGrid.RowsCount; i++)
    		{
    			for (int j = 0; j < this.m_inventoryGrid.ColumnsCount; j++)
    			{
    				InventorySlotWidget inventorySlotWidget = new InventorySlotWidget();
    				inventorySlotWidget.AssignInventorySlot(inventory, num++);
    				this.m_inventoryGrid.Children.Add(inventorySlotWidget);
    				this.m_inventoryGrid.SetWidgetCell(inventorySlotWidget, new Point2(j, i));
    			}
    		}
    		num = 0;
    		// One row binds dryer slots 0, 1 and 2, the inputs ComponentDryer accepts, to cells
    		// (0,0), (1,0) and (2,0).
    		for (int k = 0; k < 1; k++)
    		{
    			for (int l = 0; l < 3; l++)
    			{
    				InventorySlotWidget inventorySlotWidget2 = new InventorySlotWidget();
    				inventorySlotWidget2.AssignInventorySlot(componentDryer, num++);
    				this.m_DryerGrid.Children.Add(inventorySlotWidget2);
    				this.m_DryerGrid.SetWidgetCell(inventorySlotWidget2, new Point2(l, k));
    			}
    		}
    		// Slot 3 is the output that ComponentDryer fills itself.
    		this.m_resultSlot.AssignInventorySlot(componentDryer, 3);
    	}

    	public override void Update()
    	{
    		this.m_progress.Value = this.m_componentDryer.progress;
    		// Removing the dryer's block removes its entity, and the open panel then takes itself
    		// out of its parent.
    		if (!this.m_componentDryer.IsAddedToProject)
    		{
    			base.ParentWidget.Children.Remove(this);
    		}
    	}

    	public GridPanelWidget m_inventoryGrid;

    	public GridPanelWidget m_DryerGrid;

    	public InventorySlotWidget m_resultSlot;

    	public ValueBarWidget m_progress;

    	public ComponentDryer m_componentDryer;
    }
}
