/*
 * Ties block contents 994 to a dryer entity. Placing the block creates an entity from the Dryer
 * template at the block's coordinates. Generation creates one only where none exists yet. Removing
 * the block drops every inventory of the entity at the block centre, then removes the entity.
 * Interacting opens a DryerWidget for the player's inventory and the entity's ComponentDryer.
 */
using System.Xml.Linq;
using Engine;
using Engine.Graphics;
using GameEntitySystem;

namespace Game
{
    public class SubsystemDryerBlockBehavior : SubsystemBlockBehavior
    {
    	/// <summary>
    	/// A new one-element array is returned on each access.
    	/// </summary>
    	public override int[] HandledBlocks
    	{
    		get
    		{
    			return new int[]
    			{
    				994
    			};
    		}
    	}

    	public override void Load(TemplatesDatabase.ValuesDictionary valuesDictionary)
    	{
    		base.Load(valuesDictionary);
    		this.m_subsystemPickables = base.Project.FindSubsystem<SubsystemPickables>(true);
    	}

    	public override void OnBlockAdded(int value, int oldValue, int x, int y, int z)
    	{
    		// Builds the values from the Dryer template and writes the block coordinates into the
    		// BlockEntity section before creating the entity.
    		TemplatesDatabase.DatabaseObject databaseObject = base.SubsystemTerrain.Project.GameDatabase.Database.FindDatabaseObject("Dryer", base.SubsystemTerrain.Project.GameDatabase.EntityTemplateType, true);
    		TemplatesDatabase.ValuesDictionary valuesDictionary = new TemplatesDatabase.ValuesDictionary();
    		valuesDictionary.PopulateFromDatabaseObject(databaseObject);
    		valuesDictionary.GetValue<TemplatesDatabase.ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(x, y, z));
    		Entity entity = base.SubsystemTerrain.Project.CreateEntity(valuesDictionary);
    		base.SubsystemTerrain.Project.AddEntity(entity);
    		entity.FindComponent<ComponentDryer>().point = new Point3(x, y, z);
    	}

    	public override void OnBlockRemoved(int value, int newValue, int x, int y, int z)
    	{
    		ComponentBlockEntity blockEntity = base.SubsystemTerrain.Project.FindSubsystem<SubsystemBlockEntities>(true).GetBlockEntity(x, y, z);
    		if (blockEntity != null)
    		{
    			// Items drop at the cell's centre; block (3, 10, -2) gives (3.5, 10.5, -1.5).
    			Vector3 position = new Vector3(x, y, z) + new Vector3(0.5f);
    			// Each IInventory component is emptied before the entity is removed, so its items
    			// end up in the world.
    			foreach (IInventory inventory in blockEntity.Entity.FindComponents<IInventory>())
    			{
    				inventory.DropAllItems(position);
    			}
    			base.SubsystemTerrain.Project.RemoveEntity(blockEntity.Entity, true);
    		}
    	}

    	public override bool OnInteract(TerrainRaycastResult raycastResult, ComponentMiner componentMiner)
    	{
    		ComponentBlockEntity blockEntity = base.SubsystemTerrain.Project.FindSubsystem<SubsystemBlockEntities>(true).GetBlockEntity(raycastResult.CellFace.X, raycastResult.CellFace.Y, raycastResult.CellFace.Z);
    		// Returns false when the cell has no block entity or the miner has no player.
    		if (blockEntity != null && componentMiner.ComponentPlayer != null)
    		{
    			componentMiner.ComponentPlayer.ComponentGui.ModalPanelWidget = new DryerWidget(componentMiner.Inventory, blockEntity.Entity.FindComponent<ComponentDryer>(true));
    			AudioManager.PlaySound("Audio/UI/ButtonClick", 1f, 0f, 0f);
    			return true;
    		}
    		return false;
    	}

    	public override void OnBlockGenerated(int value, int x, int y, int z, bool isLoaded)
    	{
    		ComponentBlockEntity blockEntity = base.SubsystemTerrain.Project.FindSubsystem<SubsystemBlockEntities>(true).GetBlockEntity(x, y, z);
    		// The dryer takes its point from the block entity's coordinates when it loads.
    		if (Terrain.ExtractContents(value) == 994 && blockEntity == null)
    		{
    			// Skipped when an entity already exists at the cell, so repeated calls create at
    			// most one.
    			TemplatesDatabase.DatabaseObject databaseObject = base.SubsystemTerrain.Project.GameDatabase.Database.FindDatabaseObject("Dryer", base.SubsystemTerrain.Project.GameDatabase.EntityTemplateType, true);
    			TemplatesDatabase.ValuesDictionary valuesDictionary = new TemplatesDatabase.ValuesDictionary();
    			valuesDictionary.PopulateFromDatabaseObject(databaseObject);
    			valuesDictionary.GetValue<TemplatesDatabase.ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(x, y, z));
    			Entity entity = base.SubsystemTerrain.Project.CreateEntity(valuesDictionary);
    			base.SubsystemTerrain.Project.AddEntity(entity);
    		}
    	}

    	private SubsystemPickables m_subsystemPickables;
    }
}
