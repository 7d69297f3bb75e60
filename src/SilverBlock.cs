using Engine;
using Engine.Graphics;

namespace Game
{
    /// <summary>
    /// Silver, the money the merchant and employ screens count and pay with. A flat sprite item.
    /// </summary>
    public class SilverBlock : Block
    {
        public const int Index = 996;

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {
        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, ContentManager.Get<Texture2D>("Textures/NewBlocks/Silver"), Color.White, true, environmentData);
        }
    }
}
