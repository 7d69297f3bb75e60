using Engine;
using Engine.Graphics;

namespace Game
{
    /// <summary>
    /// The schooner item: used on terrain it places a Schooner. A flat sprite item.
    /// </summary>
    public class SchoonerBlock : Block
    {
        public const int Index = 1009;

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {
        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, ContentManager.Get<Texture2D>("Textures/NewBlocks/Schooner"), Color.White, true, environmentData);
        }
    }
}
