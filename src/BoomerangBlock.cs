/*
 * Defines block 1004, which adds no terrain geometry and is drawn as a flat white-tinted sprite
 * whose texture is fetched from the content manager on every draw.
 */
using System;
using Engine;
using Engine.Graphics;

namespace Game
{
    public class BoomerangBlock : Block
    { 
        public const int Index = 1004;

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {

        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, ContentManager.Get<Texture2D>("Textures/NewBlocks/Boomerang"), Color.White, true, environmentData);
        }
    }
}
