/*
 * Opens a carpenter table panel when a player interacts with block 995, passing it the miner and
 * the pickables subsystem found at load.
 */
using TemplatesDatabase;

namespace Game
{
	public class SubsystemCarpenterTableBlockBehavior : SubsystemBlockBehavior
	{
		private SubsystemPickables sub;

		public override int[] HandledBlocks => new int[1]
		{
			995
		};

		public override void Load(ValuesDictionary valuesDictionary)
		{
			base.Load(valuesDictionary);
			sub = base.Project.FindSubsystem<SubsystemPickables>(throwOnError: true);
		}

		public override bool OnInteract(TerrainRaycastResult raycastResult, ComponentMiner componentMiner)
		{
			// Non-player miners get false, which leaves the interaction unhandled.
			if (componentMiner.ComponentPlayer != null)
			{
				componentMiner.ComponentPlayer.ComponentGui.ModalPanelWidget = new CarpenterTableWidget(componentMiner, sub);
				AudioManager.PlaySound("Audio/UI/ButtonClick", 1f, 0f, 0f);
				return true;
			}
			return false;
		}
	}
}
