/*
 * Defines block 1006, whose data value picks one of nine items: two eggs and seven entity
 * spawners. The three static arrays and ItemsType share one order, so a data value indexes the
 * display name, draw scale and texture of its item. The block has no terrain geometry and is drawn
 * only as a flat item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Engine;
using Engine.Graphics;

namespace Game
{
    public class SpawnerBlock : Block
    {
        /// <summary>
        /// Left empty, so cells of this block produce no vertices.
        /// </summary>
        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {
        }
        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            int num = Terrain.ExtractData(value);
            // Data outside the arrays falls back to the unscaled size and defaultTexture. Data 5,
            // for example, draws at 1.15 × size with the Hunter2 texture.
            float num2 = (num >= 0 && num < SpawnerBlock.m_sizes.Length) ? (size * SpawnerBlock.m_sizes[num]) : size;
            string name = (num >= 0 && num < SpawnerBlock.m_textureNames.Length) ? SpawnerBlock.m_textureNames[num] : this.defaultTexture;
            // The texture is fetched from ContentManager on every draw and kept in m_texture.
            this.m_texture = ContentManager.Get<Texture2D>(name);
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, num2, ref matrix, this.m_texture, Color.White, true, environmentData);
        }
        public override string GetDisplayName(SubsystemTerrain subsystemTerrain, int value)
        {
            int num = Terrain.ExtractData(value);
            if (num >= 0 && num < SpawnerBlock.m_displayNames.Length)
            {
                return SpawnerBlock.m_displayNames[num];
            }
            // Data outside the array gives an empty name.
            return string.Empty;
        }
        public override float GetNutritionalValue(int value)
        {
            int num = Terrain.ExtractData(value);
            // Only data 1 has nutritional value; every other data value returns 0.
            if (num == 1)
            {
                return 2.5f;
            }
            return 0f;
        }
        public override IEnumerable<int> GetCreativeValues()
        {
            // Yields one value per ItemsType member, with contents Index and data 0 through 8.
            foreach (int meta in EnumUtils.GetEnumValues(typeof(ItemsType)))
            {
                yield return Terrain.MakeBlockValue(Index, 0, meta);
            }
        }
        public const int Index = 1006;
        public string defaultTexture = "Textures/NewBlocks/Thunder";
        private Texture2D m_texture;
        private static string[] m_displayNames = new string[]{
            "鸡蛋",
            "熟鸡蛋",
            "生成 流浪者",
            "生成 农夫",
            "生成 猎人",
            "生成 冬季猎人",
            "生成 野鸡",
            "生成 山羊",
            "生成 流浪商人"
        };
        private static float[] m_sizes = new float[]
        {
            0.75f,
            0.75f,
            1f,
            1f,
            1f,
            1.15f,
            1f,
            1f,
            1f
        };
        private static string[] m_textureNames = new string[]
        {
            "Textures/NewBlocks/Egg",
            "Textures/NewBlocks/Egg",
            "Textures/Spawners/Vagrant",
            "Textures/Spawners/Farmer",
            "Textures/Spawners/Hunter",
            "Textures/Spawners/Hunter2",
            "Textures/Spawners/Pheasant",
            "Textures/Spawners/Goat",
            "Textures/Spawners/WanderingMerchant"
        };

        /// <summary>
        /// Member values 0 to 8 are the data values, matching the order of the arrays and the cases
        /// handled in SubsystemSpawnerBlockBehavior.OnUse.
        /// </summary>
        public enum ItemsType
        {
            HenEgg,
            CookedHenEgg,
            Vagrant,
            Farmer,
            Hunter,
            Hunter2,
            Pheasant,
            Goat,
            WanderingMerchant
        }
    }
}
