/*
 * Registers a block behavior for block values 0, 177 and 998, and on load looks up the audio,
 * pickables, terrain and particles subsystems. It overrides no block events itself, so these
 * blocks get only the base SubsystemBlockBehavior handling.
 */
using Engine;
using System;
using TemplatesDatabase;
using GameEntitySystem;
using Engine.Audio;
namespace Game
{
    public class SubsystemAirBlockBehavior : SubsystemBlockBehavior
    {
        private Random m_random = new Random();
        private SubsystemAudio m_subsystemAudio;
        private SubsystemPickables m_subsystemPickables;
        public SubsystemTerrain m_subsystemTerrain;
        public SubsystemParticles m_subsystemParticles;
        public override int[] HandledBlocks
        {
            get
            {
                return new int[] { 0, 177, 998 };
            }
        }

        public override void Load(ValuesDictionary valuesDictionary)
        {
            base.Load(valuesDictionary);
            m_subsystemAudio = Project.FindSubsystem<SubsystemAudio>(true);
            m_subsystemPickables = Project.FindSubsystem<SubsystemPickables>(true);
            m_subsystemTerrain = Project.FindSubsystem<SubsystemTerrain>(true);
            m_subsystemParticles = Project.FindSubsystem<SubsystemParticles>(true);

        }
    }
}
