/*
 * Extends the crafting-table behavior so that a block with contents 27 met during terrain
 * generation gets a CraftingTable entity at its coordinates, unless that cell already has one.
 */
using Engine;
using Engine.Graphics;
using GameEntitySystem;

namespace Game
{
    public class SubsystemNewCraftingTableBlockBehavior : SubsystemCraftingTableBlockBehavior
    {
    	public override void OnBlockGenerated(int value, int x, int y, int z, bool isLoaded)
    	{
    		ComponentBlockEntity blockEntity = base.SubsystemTerrain.Project.FindSubsystem<SubsystemBlockEntities>(true).GetBlockEntity(x, y, z);
    		// Other contents are ignored, and an existing block entity means nothing is created,
    		// so repeated calls don't duplicate it.
    		if (Terrain.ExtractContents(value) == 27 && blockEntity == null)
    		{
    			// The block coordinates go into the BlockEntity section before the entity is
    			// created and added.
    			TemplatesDatabase.DatabaseObject databaseObject = base.SubsystemTerrain.Project.GameDatabase.Database.FindDatabaseObject("CraftingTable", base.SubsystemTerrain.Project.GameDatabase.EntityTemplateType, true);
    			TemplatesDatabase.ValuesDictionary valuesDictionary = new TemplatesDatabase.ValuesDictionary();
    			valuesDictionary.PopulateFromDatabaseObject(databaseObject);
    			valuesDictionary.GetValue<TemplatesDatabase.ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(x, y, z));
    			Entity entity = base.SubsystemTerrain.Project.CreateEntity(valuesDictionary);
    			base.SubsystemTerrain.Project.AddEntity(entity);
    		}
    	}
   }
}
