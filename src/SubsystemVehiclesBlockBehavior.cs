using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
namespace Game
{
	/// <summary>
	/// This only loads audio. It overrides no handlers, so blocks 1008 and 1009 get no custom
	/// behaviour here.
	/// </summary>
	public class SubsystemVehiclesBlockBehavior : SubsystemBlockBehavior
	{
		private Random m_random = new Random();

		private SubsystemAudio m_subsystemAudio;

		public override int[] HandledBlocks => new int[2]
		{
			1008,
			1009
		};
		public override void Load(ValuesDictionary valuesDictionary)
		{
			base.Load(valuesDictionary);
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
		}
	}
}
