/*
 * Places a prefabricated building in about one chunk in ten during generation pass 4, before the
 * base pass-4 work runs. A seeded random decides whether to try. Column (0,0) is scanned down for
 * its top block, and the 16×16 layer there must be level and clear. A building file is then chosen
 * from a list, and its cells are written upward from that height.
 */
using System;

namespace Structures {
    /// <summary>
    /// Listing the interface again makes calls through ITerrainContentsGenerator go to the
    /// GenerateChunkContentsPass4 below, because that method hides the base one rather than
    /// overriding it.
    /// </summary>
    public class GenerateStructures : Game.TerrainContentsGenerator22, Game.ITerrainContentsGenerator {
        public GenerateStructures(SubsystemTerrain subsystemTerrain) : base(subsystemTerrain) { }

        public new void GenerateChunkContentsPass4(Game.TerrainChunk chunk) {
            AddStructures(chunk);
            base.GenerateChunkContentsPass4(chunk);
        }

        private void AddStructures(Game.TerrainChunk chunk) {
            int chunkX = chunk.Coords.X;
            int chunkY = chunk.Coords.Y;
            string[] houseFiles;
            int h_y = 0;
            int h_randint = 0;
            string[] houseData;

            // Both randoms depend only on the world seed and the chunk coordinates, so a chunk
            // gets the same decision and building each time it is generated.
            Game.Random chunkRandom = new Game.Random(m_seed + chunkX * 1000 + 2764 * chunkY);
            Game.Random houseRandom = new Game.Random(m_seed + chunkX * chunkRandom.Int(1, 1000) + chunkY * chunkRandom.Int(0, 2000));

            if (houseRandom.Float(0, 1) < 0.1f) {
                for (int y = 126; y >= 0; y--) {
                    if (y == 0) return;
                    h_y = y;
                    int houseBlockContents = Game.Terrain.ExtractContents(chunk.GetCellValueFast(0, y, 0));
                    int temperature = Game.Terrain.ExtractTemperature(chunk.GetCellValueFast(0, y, 0));
                    int humidity = Game.Terrain.ExtractHumidity(chunk.GetCellValueFast(0, y, 0));
                    if (houseBlockContents != 0) {
                        if (houseBlockContents == 2 || houseBlockContents == 3 || houseBlockContents == 7 || houseBlockContents == 8 || houseBlockContents == 66 || houseBlockContents == 61) {
                            for (int x = 0; x < 16; x++) {
                                for (int z = 0; z < 16; z++) {
                                    // Gives up unless every column has air at y+1 and a non-air
                                    // cell at y or y-1, so buildings go only on level, uncovered
                                    // ground.
                                    if (Game.Terrain.ExtractContents(chunk.GetCellValueFast(x, y + 1, z)) != 0 || (Game.Terrain.ExtractContents(chunk.GetCellValueFast(x, y, z)) == 0 && Game.Terrain.ExtractContents(chunk.GetCellValueFast(x, y - 1, z)) == 0)) return;
                                }
                            }
                            break;
                        }
                        else return;
                    }
                }

                houseFiles = Game.ContentManager.Get<string>("Buildings/HousesData").Replace("\r", string.Empty).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                h_randint = houseRandom.Int(0, houseFiles.Length - 1);
                houseData = Game.ContentManager.Get<string>(houseFiles[h_randint]).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Row 0 is skipped as a header. Each later row is x,y,z,value, and its y is added
                // to the found surface height.
                for (int i = 1; i < houseData.Length; i++) {
                    string[] args = houseData[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    chunk.SetCellValueFast(int.Parse(args[0]), h_y + int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]));
                }
            }
        }
    }
}
