/*
 * Sword item 1001, built from handle slot 47 and head slot 158.
 */
using System;
using Engine;
using Engine.Graphics;
using Engine.Serialization;


namespace Game
{
    public class FireSwordBlock : SwordBlock
    {
        public const int Index = 1001;

        public FireSwordBlock() : base(47, 158)
        {
        }
    }
}
