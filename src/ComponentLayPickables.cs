/*
 * Drops pickables at a creature's position on a timer. Update time accumulates until it reaches
 * RegenerationTime, then PickableCount items of PickableValue are added and the timer resets. The
 * elapsed time is saved as LastTime, so the countdown resumes after a reload.
 */
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
namespace Game
{
    public class ComponentLayPickables : Component, IUpdateable
    {
        private SubsystemPickables m_subsystemPickables;
        private ComponentCreature m_componentCreature;
        private float regenerationTime;
        private float m_lastTime;
        public int value;
        public int count;
        public UpdateOrder UpdateOrder => UpdateOrder.Default;
        public void Update(float dt)
        {
            // Time only accumulates up to the period, and the second check fires the drop. With a
            // period of 5 and dt 0.1, a drop happens after about 50 updates. A period of zero or
            // less drops on every update.
            if(m_lastTime < regenerationTime)
            {
                m_lastTime += dt;
            }
            if (m_lastTime >= regenerationTime)
            {
                m_subsystemPickables.AddPickable(value, count, m_componentCreature.ComponentBody.Position, null, null);
                m_lastTime = 0f;
            }
        }
        public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
        {
            m_subsystemPickables = Project.FindSubsystem<SubsystemPickables>(true);
            m_componentCreature = Entity.FindComponent<ComponentCreature>(true);
            regenerationTime = valuesDictionary.GetValue<float>("RegenerationTime");
            m_lastTime = valuesDictionary.GetValue<float>("LastTime");
            value = valuesDictionary.GetValue<int>("PickableValue");
            count = valuesDictionary.GetValue<int>("PickableCount");
        }
        public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
        {
            valuesDictionary.SetValue<float>("LastTime", m_lastTime);
        }
    }
}
