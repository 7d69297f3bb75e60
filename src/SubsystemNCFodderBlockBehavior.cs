using System;
using Engine;
using Engine.Dsp;
using Engine.Graphics;
using Engine.Media;
using Engine.Audio;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
    /// <summary>
    /// Handles block 999; Load only looks up the audio subsystem.
    /// </summary>
    public class SubsystemNCFodderBlockBehavior : SubsystemBlockBehavior
    {

        Random m_random = new Random();

        private SubsystemAudio m_subsystemAudio;
        

        public override int[] HandledBlocks
        {
            get
            {
                return new int[] { 999 };
            }
        }
        public override void Load(ValuesDictionary valuesDictionary)
        {
            base.Load(valuesDictionary);
            this.m_subsystemAudio = this.Project.FindSubsystem<SubsystemAudio>(true);
        }
    }
}
