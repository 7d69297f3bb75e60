/*
 * Shows a carpenter's-table panel: a list of every block that has a carpenter recipe, a 4×4 grid
 * showing the selected recipe's ingredients, a result icon, and OK and Cancel buttons. The
 * constructor loads the layout, sets up the list's item factory and fills the list once through
 * UpdateList. Update then runs every frame: it turns the list selection into itemValue and
 * refreshes the name, slots, icon and OK label from CarpenterRecipesManager. OK asks
 * CarpenterRecipesManager to craft with its last argument true and reports the result; Cancel
 * closes the panel.
 */
using System;
using System.Xml.Linq;
using Engine;
using Engine.Graphics;
using Engine.Input;
using TemplatesDatabase;

namespace Game
{
    	public class CarpenterTableWidget : CanvasWidget
	{
   	/// <summary>
   	/// Starts as a no-op, so Update can call it every frame there is a selection without a null
   	/// check.
   	/// </summary>
   	private Action<object> m_selectionHandler = (object c) => { };

   	private ComponentMiner m_componentMiner;

   	private SubsystemPickables m_subsystemPickables;

   	private LabelWidget resultName;

   	private GridPanelWidget m_slotsGrid;

   	public ButtonWidget ok;

   	public ButtonWidget cancel;

   	public BlockIconWidget m_blockIconWidget;

   	private ListPanelWidget listWidget;

   	/// <summary>
   	/// The selected list value, or 0 when nothing is selected; Update rewrites it every frame, and
   	/// the result, icon and OK-label branches test whether it is above 0.
   	/// </summary>
   	public int itemValue;

   	private bool craftingEnable;

   	public CarpenterTableWidget(ComponentMiner componentMiner, SubsystemPickables subsystemPickables)
   	{
   		m_componentMiner = componentMiner;
   		m_subsystemPickables = subsystemPickables;
   		XElement node = ContentManager.Get<XElement>("Widgets/CarpenterTableWidget");
   		LoadContents(this, node);
   		resultName = Children.Find<LabelWidget>("ResultName");
   		m_slotsGrid = Children.Find<GridPanelWidget>("SlotsGrid");
   		ok = Children.Find<ButtonWidget>("OKButton");
   		cancel = Children.Find<ButtonWidget>("CancelButton");
   		listWidget = Children.Find<ListPanelWidget>("List");
   		// Each item is the int that UpdateList added. Craftability is checked when the factory
   		// builds the row, not in Update.
   		listWidget.ItemWidgetFactory = delegate(object item)
   		{
   			int value = (int)item;
   			XElement node2 = ContentManager.Get<XElement>("Widgets/RecipaediaItem");
   			ContainerWidget containerWidget = (ContainerWidget)LoadWidget(this, node2, null);
   			string text = BlocksManager.Blocks[Terrain.ExtractContents(value)].GetDisplayName(null, value);
   			BlockIconWidget blockIconWidget = containerWidget.Children.Find<BlockIconWidget>("RecipaediaItem.Icon");
   			blockIconWidget.Value = value;
   			blockIconWidget.Size = new Vector2(60f, 60f);
   			// Every display-only check passes false; only the OK-click path in Update passes true.
   			bool canCraft = CarpenterRecipesManager.IsCraftingEnable(m_subsystemPickables, value, componentMiner, false);
   			// Craftable rows show the display name in white; other rows show a fixed text in grey
   			// (75, 75, 75) instead.
   			containerWidget.Children.Find<LabelWidget>("RecipaediaItem.Text").Text = (canCraft ? text : "材料不足");
   			containerWidget.Children.Find<LabelWidget>("RecipaediaItem.Text").Color = (canCraft ? Color.White : new Color(75, 75, 75));
   			return containerWidget;
   		};
   		UpdateList();
   		m_blockIconWidget = Children.Find<BlockIconWidget>("Icon");
   		// i is the row and j the column, so cell (j, i) later maps to ingredient index j + i * 4.
   		for (int i = 0; i < 4; i++)
   		{
   			for (int j = 0; j < 4; j++)
   			{
   				CraftingRecipeSlotWidget craftingRecipeSlotWidget = new CraftingRecipeSlotWidget
   				{
   					Size = new Vector2(58f, 58f)
   				};
   				m_slotsGrid.Children.Add(craftingRecipeSlotWidget);
   				m_slotsGrid.SetWidgetCell(craftingRecipeSlotWidget, new Point2(j, i));
   			}
   		}
   	}

   	public override void Update()
   	{
   		ok.IsChecked = (itemValue <= 0);
   		// With no selection, itemValue falls back to 0, which the branches below treat as nothing
   		// chosen.
   		if (listWidget.SelectedItem != null)
   		{
   			m_selectionHandler(listWidget.SelectedItem);
   			itemValue = (int)listWidget.SelectedItem;
   		}
   		else if (listWidget.SelectedItem == null)
   		{
   			itemValue = 0;
   		}
   		craftingEnable = CarpenterRecipesManager.IsCraftingEnable(m_subsystemPickables, itemValue, m_componentMiner, false);
   		string text = BlocksManager.Blocks[Terrain.ExtractContents(itemValue)].GetDisplayName(null, itemValue);
   		resultName.Text = ((itemValue > 0) ? text : string.Empty);
   		CarpenterRecipe recipe = CarpenterRecipesManager.GetRecipe(itemValue);
   		foreach (CraftingRecipeSlotWidget child in m_slotsGrid.Children)
   		{
   			Point2 widgetCell = m_slotsGrid.GetWidgetCell(child);
   			// Row-major: cell (2, 1) reads Ingredients[2 + 1 * 4] = Ingredients[6], so Ingredients
   			// must hold at least 16 entries.
   			child.SetIngredient(recipe.Ingredients[widgetCell.X + widgetCell.Y * 4]);
   		}
   		if (itemValue > 0)
   		{
   			m_blockIconWidget.Value = itemValue;
   			m_blockIconWidget.Light = 15;
   			m_blockIconWidget.IsVisible = true;
   			// For ResultCount 4 the button reads "   x4".
   			ok.Text = "   x" + recipe.ResultCount;
   		}
   		if (itemValue <= 0)
   		{
   			m_blockIconWidget.Value = 0;
   			m_blockIconWidget.Light = 15;
   			m_blockIconWidget.IsVisible = false;
   			ok.Text = string.Empty;
   		}
   		if (cancel.IsClicked)
   		{
   			m_componentMiner.ComponentPlayer.ComponentGui.ModalPanelWidget = null;
   		}
   		if (ok.IsClicked)
   		{
   			// Passing true is the only call whose success is reported as items having gone into
   			// the backpack.
   			if (CarpenterRecipesManager.IsCraftingEnable(m_subsystemPickables, itemValue, m_componentMiner, true))
   			{
   				string remainsName = string.Empty;
   				string remainsText = string.Empty;
   				// Remains appear in the message only when both their value and their count are
   				// positive.
   				if (recipe.RemainsValue > 0 && recipe.RemainsCount > 0)
   				{
   					remainsName = BlocksManager.Blocks[Terrain.ExtractContents(recipe.RemainsValue)].GetDisplayName(null, recipe.RemainsValue);
   					remainsText = "和" + recipe.RemainsCount + "个";
   				}
   				// With ResultCount 4 and RemainsCount 2, the message gives 4 and the result name,
   				// then 2 and the remains name, then the into-backpack text. A ResultValue of 0
   				// gives an empty message.
   				string message = (recipe.ResultValue > 0) ? (recipe.ResultCount + "个" + text + remainsText + remainsName + "已经收进背包") : string.Empty;
   				m_componentMiner.ComponentPlayer.ComponentGui.DisplaySmallMessage(message, Color.White, false, false);
   			}
   			else
   			{
   				m_componentMiner.ComponentPlayer.ComponentGui.DisplaySmallMessage("材料不够，无法制作", Color.White, false, false);
   			}
   		}
   	}

   	/// <summary>
   	/// Rebuilds the list from the top, adding the BlockIndex of each block whose recipe has a
   	/// nonzero ResultValue; the factory and Update treat that index as a block value.
   	/// </summary>
   	public void UpdateList()
   	{
   		listWidget.ScrollPosition = 0f;
   		listWidget.ClearItems();
   		Block[] blocks = BlocksManager.Blocks;
   		foreach (Block block in blocks)
   		{
   			if (CarpenterRecipesManager.GetRecipe(block.BlockIndex).ResultValue != 0)
   			{
   				listWidget.AddItem(block.BlockIndex);
   			}
   		}
   	}
   }
}
