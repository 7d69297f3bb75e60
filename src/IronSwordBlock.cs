/*
 * Sword item 1000, built from handle slot 47 and head slot 63.
 */
using System;
using Engine;
using Engine.Graphics;
using Engine.Serialization;

namespace Game
{
    public class IronSwordBlock : SwordBlock
    {
        public const int Index = 1000;

        public IronSwordBlock() : base(47, 63)
        {
        }
    }
}
