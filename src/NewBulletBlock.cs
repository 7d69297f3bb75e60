/*
 * Makes block slot 749 an item that adds nothing to terrain geometry and is drawn as a flat,
 * emissive sprite with the Bullet texture.
 */
using Engine;
using Engine.Graphics;

namespace Game
{
    /// <summary>
    /// The thunder sword's bullet, fired as a projectile. A flat sprite item.
    /// </summary>
    public class NewBulletBlock : Block
    {
        public const int Index = 749;

        /// <summary>
        /// Left empty, so a terrain cell holding this value gets no geometry.
        /// </summary>
        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {
        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, ContentManager.Get<Texture2D>("Textures/NewBlocks/Bullet"), Color.White, true, environmentData);
        }
    }
}
