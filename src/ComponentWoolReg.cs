/*
 * Tracks when a creature's wool was last cut and switches between two textures to show whether it
 * has grown back. Cut succeeds when no cut is recorded or WoolRegenerationTime seconds of total
 * game time have passed since the last one; it then plays an idle sound and records the time. The
 * time is saved under LastCutingTime.
 */
using Engine;
using Engine.Graphics;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
    public class ComponentWoolReg : Component, IUpdateable
    {
        private SubsystemGameInfo m_subsystemGameInfo;

        private ComponentCreature m_componentCreature;

        private float m_woolRegenerationTime;

        private double m_lastCuttingTime;

        public UpdateOrder UpdateOrder => UpdateOrder.Default;

        /// <summary>
        /// A negative stored time means never cut, so cutting is allowed at once. A cut at 100 with
        /// a regeneration time of 60 allows the next cut from 160.
        /// </summary>
        public bool CanCut => m_lastCuttingTime < 0.0 || m_subsystemGameInfo.TotalElapsedGameTime - m_lastCuttingTime >= m_woolRegenerationTime;

        public bool Cut()
        {
            if (CanCut)
            {
                m_componentCreature.ComponentCreatureSounds.PlayIdleSound(false);
                m_lastCuttingTime = m_subsystemGameInfo.TotalElapsedGameTime;
                return true;
            }
            return false;
        }

        public void Update(float dt)
        {
            // The texture is chosen again on every update, so it follows CanCut without any extra
            // state.
            m_componentCreature.ComponentCreatureModel.TextureOverride = (CanCut ? ContentManager.Get<Texture2D>("Textures/Creatures/Goat_Fed") : ContentManager.Get<Texture2D>("Textures/Creatures/Goat_Fed2"));
        }

        public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
        {
            m_subsystemGameInfo = Project.FindSubsystem<SubsystemGameInfo>(throwOnError: true);
            m_componentCreature = Entity.FindComponent<ComponentCreature>(throwOnError: true);
            m_woolRegenerationTime = valuesDictionary.GetValue<float>("WoolRegenerationTime");
            m_lastCuttingTime = valuesDictionary.GetValue<double>("LastCutingTime");
        }

        public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
        {
            valuesDictionary.SetValue<double>("LastCutingTime", m_lastCuttingTime);
        }
    }
}
