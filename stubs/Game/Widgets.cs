// Stands in for the host game's widgets: trees built from XML layouts (element name = widget
// class, attributes = properties), searched by name, updated each step. The host's part clicks a
// button (IsClicked for one step), selects a list item and reads labels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Engine;
using Engine.Serialization;
using GameEntitySystem;

namespace Game
{
	public class Widget
	{
		/// <summary>
		/// Counts the host's steps; a click lasts for the step after it.
		/// </summary>
		public static int FrameIndex;

		public string Name;
		public bool IsVisible = true;
		public bool IsEnabled = true;
		public Vector2 Size;

		public ContainerWidget ParentWidget { get; internal set; }

		public virtual void Update()
		{
		}

		public static Widget LoadWidget(object eventsTarget, XElement node, ContainerWidget parentWidget)
		{
			Widget widget = (Widget)Activator.CreateInstance(Project.FindType("Game." + node.Name.LocalName));
			widget.LoadProperties(node);
			if (widget is ContainerWidget container)
			{
				container.LoadChildren(eventsTarget, node);
			}
			parentWidget?.Children.Add(widget);
			return widget;
		}

		protected void LoadProperties(XElement node)
		{
			foreach (XAttribute attribute in node.Attributes())
			{
				var member = GetType().GetMember(attribute.Name.LocalName).Single();
				if (member is System.Reflection.PropertyInfo property)
				{
					property.SetValue(this, HumanReadableConverter.ConvertFromString(property.PropertyType, attribute.Value));
				}
				else if (member is System.Reflection.FieldInfo field)
				{
					field.SetValue(this, HumanReadableConverter.ConvertFromString(field.FieldType, attribute.Value));
				}
			}
		}

		/// <summary>
		/// Updates the widget and every widget under it, as they stood when the update began.
		/// </summary>
		public static void UpdateWidgetsHierarchy(Widget widget)
		{
			List<Widget> all = new List<Widget>();
			Collect(widget, all);
			foreach (Widget w in all)
			{
				w.Update();
			}
		}

		private static void Collect(Widget widget, List<Widget> all)
		{
			all.Add(widget);
			if (widget is ContainerWidget container)
			{
				foreach (Widget child in container.Children)
				{
					Collect(child, all);
				}
			}
		}
	}

	public class WidgetsList : IEnumerable<Widget>
	{
		private ContainerWidget m_container;

		private List<Widget> m_widgets = new List<Widget>();

		public WidgetsList(ContainerWidget container)
		{
			m_container = container;
		}

		public void Add(Widget widget)
		{
			m_widgets.Add(widget);
			widget.ParentWidget = m_container;
		}

		public void Remove(Widget widget)
		{
			if (m_widgets.Remove(widget))
			{
				widget.ParentWidget = null;
			}
		}

		public void Clear()
		{
			foreach (Widget widget in m_widgets.ToList())
			{
				Remove(widget);
			}
		}

		/// <summary>
		/// Searches the whole tree below; throws when nothing of that name and type is there.
		/// </summary>
		public T Find<T>(string name, bool throwIfNotFound = true) where T : Widget
		{
			foreach (Widget widget in m_widgets)
			{
				if (widget.Name == name && widget is T found)
				{
					return found;
				}
				T inner = (widget as ContainerWidget)?.Children.Find<T>(name, false);
				if (inner != null)
				{
					return inner;
				}
			}
			return throwIfNotFound ? throw new KeyNotFoundException("Widget not found: " + name) : null;
		}

		public IEnumerator<Widget> GetEnumerator() => m_widgets.ToList().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ContainerWidget : Widget
	{
		public WidgetsList Children { get; }

		public ContainerWidget()
		{
			Children = new WidgetsList(this);
		}

		/// <summary>
		/// The node's attributes set this widget's properties and its elements become children.
		/// </summary>
		public void LoadContents(object eventsTarget, XElement node)
		{
			LoadProperties(node);
			LoadChildren(eventsTarget, node);
		}

		internal void LoadChildren(object eventsTarget, XElement node)
		{
			foreach (XElement child in node.Elements())
			{
				LoadWidget(eventsTarget, child, this);
			}
		}
	}

	public class CanvasWidget : ContainerWidget
	{
	}

	public class Dialog : CanvasWidget
	{
	}

	/// <summary>
	/// Children sit in cells; the grid's size comes from its layout.
	/// </summary>
	public class GridPanelWidget : ContainerWidget
	{
		private Dictionary<Widget, Point2> m_cells = new Dictionary<Widget, Point2>();

		public int RowsCount { get; set; }

		public int ColumnsCount { get; set; }

		public void SetWidgetCell(Widget widget, Point2 cell)
		{
			m_cells[widget] = cell;
		}

		public Point2 GetWidgetCell(Widget widget) => m_cells.GetValueOrDefault(widget);
	}

	public class LabelWidget : Widget
	{
		public string Text { get; set; } = string.Empty;

		public Color Color { get; set; } = Color.White;
	}

	public class ButtonWidget : Widget
	{
		private int m_clickFrame = -1;

		public string Text { get; set; } = string.Empty;

		public bool IsChecked { get; set; }

		public bool IsClicked => m_clickFrame == FrameIndex && IsEnabled;

		/// <summary>
		/// The host's part: an enabled button reads as clicked through the next step, while it stays
		/// enabled.
		/// </summary>
		public void Click()
		{
			if (IsEnabled)
			{
				m_clickFrame = FrameIndex;
			}
		}
	}

	/// <summary>
	/// Each added item gets its row widget from ItemWidgetFactory.
	/// </summary>
	public class ListPanelWidget : ContainerWidget
	{
		public List<object> Items = new List<object>();

		public Func<object, Widget> ItemWidgetFactory;

		public float ScrollPosition;

		public object SelectedItem { get; set; }

		public void ClearItems()
		{
			Items.Clear();
			Children.Clear();
			SelectedItem = null;
		}

		public void AddItem(object item)
		{
			Items.Add(item);
			Children.Add(ItemWidgetFactory(item));
		}
	}

	public class InventorySlotWidget : Widget
	{
		public IInventory Inventory;

		public int SlotIndex;

		public void AssignInventorySlot(IInventory inventory, int slotIndex)
		{
			Inventory = inventory;
			SlotIndex = slotIndex;
		}
	}

	public class BlockIconWidget : Widget
	{
		public int Value { get; set; }

		public int Light { get; set; }
	}

	public class ValueBarWidget : Widget
	{
		public float Value { get; set; }
	}

	public class CraftingRecipeSlotWidget : Widget
	{
		public string Ingredient;

		public void SetIngredient(string ingredient)
		{
			Ingredient = ingredient;
		}
	}
}
