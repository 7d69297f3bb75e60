/*
 * Extends the furnace behavior for terrain generation. Blocks with contents 64 or 65 get a Furnace
 * entity at their coordinates if the cell has none, and contents 65 also gets the base class's
 * AddFire.
 */
using Engine;
using Engine.Graphics;
using GameEntitySystem;

namespace Game
{
    public class SubsystemNewFurnaceBlockBehavior : SubsystemFurnaceBlockBehavior
    {
    	public override void OnBlockGenerated(int value, int x, int y, int z, bool isLoaded)
    	{
    		ComponentBlockEntity blockEntity = base.SubsystemTerrain.Project.FindSubsystem<SubsystemBlockEntities>(true).GetBlockEntity(x, y, z);
    		// Both contents share one template; an entity is created only when GetBlockEntity
    		// found none at the cell.
    		if (Terrain.ExtractContents(value) == 64 || Terrain.ExtractContents(value) == 65)
    		{
    			if (blockEntity == null)
    			{
    				TemplatesDatabase.DatabaseObject databaseObject = base.SubsystemTerrain.Project.GameDatabase.Database.FindDatabaseObject("Furnace", base.SubsystemTerrain.Project.GameDatabase.EntityTemplateType, true);
    				TemplatesDatabase.ValuesDictionary valuesDictionary = new TemplatesDatabase.ValuesDictionary();
    				valuesDictionary.PopulateFromDatabaseObject(databaseObject);
    				valuesDictionary.GetValue<TemplatesDatabase.ValuesDictionary>("BlockEntity").SetValue<Point3>("Coordinates", new Point3(x, y, z));
    				Entity entity = base.SubsystemTerrain.Project.CreateEntity(valuesDictionary);
    				base.SubsystemTerrain.Project.AddEntity(entity);
    			}
    		}
    		// Runs whether or not an entity was just created, so a 65 block that already had one
    		// still gets AddFire.
    		if (Terrain.ExtractContents(value) == 65)
    		{
    			base.AddFire(value, x, y, z);
    		}
    	}
   }
}
