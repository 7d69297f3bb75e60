/*
 * Base for sword items that share one model and differ only in the atlas slots for handle and
 * head. Initialize loads the model, bakes both parts into one mesh with their texture coordinates
 * moved into the chosen slots, and DrawBlock renders that mesh, so Initialize must run before any
 * draw. Terrain gets no geometry.
 */
using Engine;
using Engine.Graphics;
using Engine.Serialization;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
    public abstract class SwordBlock : Block
    {       
        private int m_handleTextureSlot;

        private int m_headTextureSlot;

        private BlockMesh m_standaloneBlockMesh = new BlockMesh();

        protected SwordBlock(int handleTextureSlot, int headTextureSlot)
        {
            this.m_handleTextureSlot = handleTextureSlot;
            this.m_headTextureSlot = headTextureSlot;
        }

        public override void Initialize()
        {
            Model model = ContentManager.Get<Model>("Models/Sword");
            Matrix matrix = BlockMesh.GetBoneAbsoluteTransform(model.FindMesh("Handle", true).ParentBone);
            Matrix matrix2 = BlockMesh.GetBoneAbsoluteTransform(model.FindMesh("Head", true).ParentBone);
            BlockMesh blockMesh = new BlockMesh();
            blockMesh.AppendModelMeshPart(model.FindMesh("Handle", true).MeshParts[0], matrix * Matrix.CreateTranslation(0f, -0.5f, 0f), false, false, false, false, Color.White);
            // The slot maps to a cell of a 16 by 16 atlas: slot 47 gives column 15 and row 2, an
            // offset of (0.9375, 0.125).
            blockMesh.TransformTextureCoordinates(Matrix.CreateTranslation((this.m_handleTextureSlot % 16) / 16f, (this.m_handleTextureSlot / 16) / 16f, 0f), -1);
            BlockMesh blockMesh2 = new BlockMesh();
            blockMesh2.AppendModelMeshPart(model.FindMesh("Head", true).MeshParts[0], matrix2 * Matrix.CreateTranslation(0f, -0.5f, 0f), false, false, false, false, Color.White);
            // The head uses the same mapping, for example slot 158 is column 14, row 9, an offset
            // of (0.875, 0.5625).
            blockMesh2.TransformTextureCoordinates(Matrix.CreateTranslation((this.m_headTextureSlot % 16) / 16f, (this.m_headTextureSlot / 16) / 16f, 0f), -1);
            this.m_standaloneBlockMesh.AppendBlockMesh(blockMesh);
            this.m_standaloneBlockMesh.AppendBlockMesh(blockMesh2);
            base.Initialize();
        }

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {

        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            // Drawn at 2.75 times the requested size, tinted with the caller's colour.
            BlocksManager.DrawMeshBlock(primitivesRenderer, this.m_standaloneBlockMesh, color, 2.75f * size, ref matrix, environmentData);
        }
    }
}
