/*
 * Defines block 998, a single block id whose data value picks one of ten flat-drawn miscellaneous
 * items such as wool, straw, sacks, a key and a lock. The enum and the display-name, description
 * and texture tables are parallel and indexed by the data value, so a new item needs an entry in
 * each, at the same position. GetCreativeValues lists every enum member for the creative
 * inventory.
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
    public class NCItemsBlock : Block
    {
        public const int Index = 998;

        private static string[] m_displayNames = new string[]
        {
            "羊毛",
            "《天工开物》",
            "秸秆",
            "干草",
            "燃烧后的灰烬",
            "麻袋",
            "农夫行囊",
            "猎人行囊",
            "钥匙",
            "锁",
        };

        private static string[] m_descriptions = new string[]
        {
            "羊毛是一种良好的纺织材料。羊毛的价值和市场使得商人对它们也很青睐，因此羊毛可以作为一种经济作物来出售",
            "《天工开物》(Exploration of Works in Nature)由宋应星初刊于明崇祯十年丁丑(1637)，是世界上第一部关于农业和手工业生产的综合性科学技术著作，外国学者称之为“中国17世纪的工艺百科全书”。" +
            "共三卷十八篇，全书收录农业、手工业，诸如机械、砖瓦、陶瓷、硫磺、烛、纸、兵器、火药、纺织、染色、制盐、采煤、榨油等生产技术。作者在书中强调人类要和自然相协调、人力要与自然力相配合，" +
            "是中国科技史料中保留最为丰富的一部，它更多地着眼于手工业，反映了中国明代末年出现资本主义萌芽时期的生产力状况。",
            "收割成熟的农作物时，很容易就能得到它们的秸秆。秸秆在晾干架上晾干后可以得到干草",
            "干草可以用于编织草绳，或者是一顶手工草帽。它也可以烧成灰烬来肥田",
            "一些富营养的物质，比如干草或骨头，在焚烧后可以得到这种富含无机盐的灰烬，它的主要成分是钾盐或者磷酸盐之类的东西，对于农作物的生长具有很显著的提升效果",
            "麻袋可以用来盛放非玩家角色的装备",
            "农夫行囊可以使无业的流浪者获得职业并成为农夫",
            "猎人行囊可以使无业的流浪者获得职业并成为猎人",
            "钥匙用来开锁",
            "锁用于给门上锁，这样可以防止非玩家角色打开这个门",
        };

        /// <summary>
        /// Fallback texture for data values beyond the ten table entries.
        /// </summary>
        public string defaultTexture = "Textures/NewBlocks/Thunder";

        /// <summary>
        /// Indices 5, 6 and 7, the plain, farmer and hunter sacks, share one texture, so they
        /// differ only by name and description.
        /// </summary>
        private static string[] m_textureNames = new string[]
        {
            "Textures/NewBlocks/Wool",
            "Textures/NewBlocks/Book",
            "Textures/NewBlocks/Straw",
            "Textures/NewBlocks/DryStraw",
            "Textures/NewBlocks/Ash",
            "Textures/NewBlocks/Sack",
            "Textures/NewBlocks/Sack",
            "Textures/NewBlocks/Sack",
            "Textures/NewBlocks/Key",
            "Textures/NewBlocks/Lock",
        };

        private Texture2D m_texture;

        public enum ItemsType
        {
            Wool,
            Book,
            Straw,
            DryStraw,
            Ash,
            Sack,
            FarmerSack,
            HunterSack,
            Key,
            Lock,
        }

        public override void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
        {

        }

        public override void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
        {
            // The texture is looked up on each draw; for example data 6 selects the sack texture,
            // while data 12 falls back to the default.
            int type = Terrain.ExtractData(value);
            string textureName = type >= 0 && type < m_textureNames.Length ? m_textureNames[type] : this.defaultTexture;
            this.m_texture = ContentManager.Get<Texture2D>(textureName);
            BlocksManager.DrawFlatBlock(primitivesRenderer, value, size, ref matrix, this.m_texture, Color.White, true, environmentData);
        }

        public override string GetDescription(int value)
        {
            int type = Terrain.ExtractData(value);
            // Returns an empty string for out-of-range data, for example 10 or above.
            return type >= 0 && type < m_descriptions.Length ? m_descriptions[type] : string.Empty;
        }

        public override string GetDisplayName(SubsystemTerrain subsystemTerrain, int value)
        {
            int type = Terrain.ExtractData(value);
            return type >= 0 && type < m_displayNames.Length ? m_displayNames[type] : string.Empty;
        }

        public override IEnumerable<int> GetCreativeValues()
        {
            foreach (int value in EnumUtils.GetEnumValues(typeof(ItemsType)))
            {
                // Data runs 0 through 9 in enum order, producing ten creative entries.
                yield return Terrain.MakeBlockValue(NCItemsBlock.Index, 0, value);
            }
        }
    }
}
