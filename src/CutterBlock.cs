/*
 * Defines block 997, which adds no terrain geometry and renders as a flat white-tinted sprite.
 */
using System;
using Engine;
using Engine.Graphics;

namespace Game
{
    public class CutterBlock : Block
    {
        public const int Index = 997;        

        private Texture2D m_texture;

        public override void Initialize()
        {
            base.Initialize();
            // The texture is cached once here rather than looked up per draw, so DrawBlock relies
            // on Initialize having run first.
            this.m_texture = ContentManager.Get<Texture2D>("Textures/NewBlocks/Cutter");
        }

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {

        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, this.m_texture, Color.White, true, environmentData);
        }
    }
}
