/*
 * Sword item 1005, built from handle slot 47 and head slot 4.
 */
using System;
using Engine;
using Engine.Graphics;
using Engine.Serialization;


namespace Game
{
    public class ThunderSwordBlock : SwordBlock
    {
    
        public const int Index = 1005;

        public ThunderSwordBlock() : base(47, 4)
        {
        }
    }
}
