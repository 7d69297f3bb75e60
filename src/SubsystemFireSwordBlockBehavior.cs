/*
 * Registers a block behavior for block 1001. On load it looks up the audio, game info, fire block
 * behavior and explosives block behavior subsystems, and it keeps a random generator. No block
 * events are overridden in this class, so block 1001 gets the base SubsystemBlockBehavior
 * handling.
 */
using System;
using Engine;
using TemplatesDatabase;
using GameEntitySystem;
using Engine.Graphics;
using Engine.Media;
using Engine.Audio;

namespace Game
{
    public class SubsystemFireSwordBlockBehavior : SubsystemBlockBehavior
    {
        Random m_random = new Random();

        SubsystemAudio m_subsystemAudio;

        SubsystemGameInfo m_subsystemGameInfo;

        SubsystemFireBlockBehavior m_subsystemFireBlockBehavior;

        SubsystemExplosivesBlockBehavior m_subsystemExplosivesBlockBehavior;

        public override int[] HandledBlocks
        {
            get {
                return new int[] { 1001 };
            }
        }
        public override void Load(ValuesDictionary valuesDictionary)
        {
            base.Load(valuesDictionary);
            this.m_subsystemAudio = this.Project.FindSubsystem<SubsystemAudio>(true);
            this.m_subsystemGameInfo = Project.FindSubsystem<SubsystemGameInfo>(throwOnError: true);
            this.m_subsystemFireBlockBehavior = Project.FindSubsystem<SubsystemFireBlockBehavior>(throwOnError: true);
            this.m_subsystemExplosivesBlockBehavior = Project.FindSubsystem<SubsystemExplosivesBlockBehavior>(throwOnError: true);
        }
    }
}
