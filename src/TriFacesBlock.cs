/*
 * Base for alpha-tested cubes that use one texture slot on top, one on the bottom and one on all
 * four sides, each chosen by the subclass constructor.
 */
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using Engine.Graphics;
using Engine.Serialization;



namespace Game
{
    public abstract class TriFacesBlock : AlphaTestCubeBlock
    {
        int topface;
        int sideface;
        int bottomface;

        public TriFacesBlock(int topfaceTexture, int sidefaceTexture, int bottomfaceTexture)
        {
            this.topface = topfaceTexture;                                                      //顶
            this.sideface = sidefaceTexture;                                                      //侧
            this.bottomface = bottomfaceTexture;                                                      //底
        }

        public override int GetFaceTextureSlot(int face, int value)
        {
            // Only faces 4 and 5 differ; any other index, including values outside 0 to 5, gets
            // the side slot, and the block value is ignored, so every data variant looks alike.
            switch (face)
            {
                case 4:
                    return topface; //顶
                case 5:
                    return bottomface; //底
                default:
                    return sideface; //侧
            }
        }
    }
}
