/*
 * After the base load, replaces the terrain contents generator with the structure-placing one,
 * except in the two flat generation modes.
 */
using Game;
using TemplatesDatabase;

namespace Structures {
    public class SubsystemTerrain : Game.SubsystemTerrain {
        public override void Load(ValuesDictionary valuesDictionary) {
            base.Load(valuesDictionary);
            TerrainGenerationMode mode = base.SubsystemGameInfo.WorldSettings.TerrainGenerationMode;
            if (mode != TerrainGenerationMode.FlatContinent && mode != TerrainGenerationMode.FlatIsland) {
                base.TerrainContentsGenerator = new GenerateStructures(this);
            }
        }
    }
}
