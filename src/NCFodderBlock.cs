/*
 * Defines block 999, one block id whose data value selects between two flat-drawn items, fodder
 * and bone. Drawing, naming and the creative list all index parallel arrays by the data value, so
 * the enum order must match the array order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Graphics;

namespace Game
{
    /// <summary>
    /// 杂项以及静态标识物
    /// </summary>
    public class NCFodderBlock : Block
    {
        public const int Index = 999;

        private static string[] m_displayNames = new string[]
        {
            "饲料",
            "骨头",
        };

        /// <summary>
        /// Used when the data value lies outside the texture table, so unknown variants still draw.
        /// </summary>
        public string defaultTexture = "Textures/NewBlocks/Thunder";

        private static string[] m_textureNames = new string[]
        {
            "Textures/NewBlocks/Fodder",
            "Textures/NewBlocks/Bone"
        };

        private Texture2D m_texture;

        public enum ItemsType
        {
            Fodder,
            Bone,
        }

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {

        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            // The texture is resolved on every draw and written to m_texture, so that field holds
            // whichever variant was drawn last.
            int type = Terrain.ExtractData(value);
            string textureName = type >= 0 && type < m_textureNames.Length ? m_textureNames[type] : this.defaultTexture;
            this.m_texture = ContentManager.Get<Texture2D>(textureName);
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, this.m_texture, Color.White, true, environmentData);
        }


        public override string GetDisplayName(SubsystemTerrain subsystemTerrain, int value)
        {
            int type = Terrain.ExtractData(value);
            // Out-of-range data yields an empty name instead of an index exception.
            return type >= 0 && type < m_displayNames.Length ? m_displayNames[type] : string.Empty;
        }

        public override IEnumerable<int> GetCreativeValues()
        {
            foreach (int value in EnumUtils.GetEnumValues(typeof(ItemsType)))
            {
                // Yields one value per enum member, data 0 then 1, matching the array indices.
                yield return Terrain.MakeBlockValue(NCFodderBlock.Index, 0, value);
            }
        }
    }
}
