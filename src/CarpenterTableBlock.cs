namespace Game
{
    /// <summary>
    /// The carpenter table, a placed cube; SubsystemCarpenterTableBlockBehavior opens its window.
    /// </summary>
    public class CarpenterTableBlock : TriFacesBlock
    {
        public const int Index = 995;

        public CarpenterTableBlock() : base(43, 47, 4)
        {
        }
    }
}
