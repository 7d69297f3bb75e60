using Engine;
using Engine.Graphics;

namespace Game
{
    /// <summary>
    /// The cannon item: used on terrain it places a Cannon, and in a schooner's side columns it
    /// arms that side. A flat sprite item.
    /// </summary>
    public class CannonBlock : Block
    {
        public const int Index = 1008;

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {
        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, ContentManager.Get<Texture2D>("Textures/NewBlocks/Cannon"), Color.White, true, environmentData);
        }
    }
}
