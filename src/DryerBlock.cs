namespace Game
{
    /// <summary>
    /// The dryer, a placed cube; SubsystemDryerBlockBehavior gives it its entity and window.
    /// </summary>
    public class DryerBlock : TriFacesBlock
    {
        public const int Index = 994;

        public DryerBlock() : base(4, 47, 4)
        {
        }
    }
}
