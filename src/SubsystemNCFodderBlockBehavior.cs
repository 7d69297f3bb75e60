/*
 * Makes block 999 a breeding item by writing directly into the target creature's
 * ComponentReproduceBehavior, whose own update then counts the duration down. The raycast, data
 * check, item removal and sound all happen in OnUse, and only the audio subsystem is cached on
 * load.
 */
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
    /// Handles block 999: fodder (data 0) used on a creature that can breed puts it in breeding
    /// state for 10 seconds and uses one fodder.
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
        public override bool OnUse(Ray3 ray, ComponentMiner componentMiner)
        {
            BodyRaycastResult? bodyRaycastResult = componentMiner.Raycast<BodyRaycastResult>(ray, RaycastMode.Interaction, true, true, true);
            ComponentReproduceBehavior reproduceBehavior = bodyRaycastResult?.ComponentBody.Entity.FindComponent<ComponentReproduceBehavior>();
            // Only data 0 counts. Other data values, a miss, or a body without the behavior all
            // return false. Using the item again on a creature that is already ready resets
            // duration to 10 and uses another item.
            if (reproduceBehavior != null && Terrain.ExtractData(componentMiner.ActiveBlockValue) == 0)
            {
                reproduceBehavior.duration = 10f;
                componentMiner.RemoveActiveTool(1);
                // The eat sound plays at the creature's body, not at the user.
                this.m_subsystemAudio.PlaySound("Audio/Eat", 1f, 0f, bodyRaycastResult.Value.ComponentBody.Position, 2f, true);
                return true;
            }
            return false;
        }

        public override void Load(ValuesDictionary valuesDictionary)
        {
            base.Load(valuesDictionary);
            this.m_subsystemAudio = this.Project.FindSubsystem<SubsystemAudio>(true);
        }
    }
}
