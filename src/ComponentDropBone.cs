/*
 * Makes a creature drop bone items once its corpse has lain for the full corpse duration after
 * death. Each update picks a random count from a band set by the body's mass. If the creature has
 * a death time and the game clock has passed death time plus corpse duration, it spawns that many
 * pickables of block 999 with data 1 (the bone variant of NCFodderBlock) just above the body. It
 * then sets the dropped flag so the drop is not repeated.
 */
using System;
using Engine;
using TemplatesDatabase;

namespace Game
{
    public class ComponentDropBone : ComponentBehavior, IUpdateable
    {
        public ComponentCreature m_componentCreature;//获取组件

        Random m_random = new Random();

        private SubsystemGameInfo m_subsystemGameInfo;

        /// <summary>
        /// Set after the drop and checked before spawning, so later updates spawn nothing.
        /// </summary>
        public bool dropped;

        private SubsystemPickables m_subsystemPickables;

        public UpdateOrder UpdateOrder
        {
            get
            {
                return UpdateOrder.Default;
            }
        }

        public override float ImportanceLevel
        {
            get
            {
                return 0f;
            }
        }

        public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
        {
            base.Load(valuesDictionary, idToEntityMap);
            this.m_componentCreature = base.Entity.FindComponent<ComponentCreature>(throwOnError: true);//获取生物组件
            this.m_subsystemPickables = base.Project.FindSubsystem<SubsystemPickables>(throwOnError: true);
            this.m_subsystemGameInfo = base.Project.FindSubsystem<SubsystemGameInfo>(throwOnError: true);
        }

        public void Update(float dt)
        {

            // Stays -1 when no band matches, for example for a NaN mass, since every comparison
            // then fails and nothing is dropped.
            int num = -1;
            float mass = this.m_componentCreature.ComponentBody.Mass;

            // Each band includes its upper bound: a mass of exactly 20 falls in the first band,
            // 20.5 in the second, 1800 in the fourth.
            if (mass <= 20 )
            {
                num = m_random.Int(1, 2);
            }
            if (mass <= 120 && mass >20)
            {
                num = m_random.Int(2, 3);
            }

            if (mass <= 520 && mass > 120)
            {
                num = m_random.Int(3, 4);
            }

            if (mass <= 1800 && mass > 520)
            {
                num = m_random.Int(4, 6);
            }

            if (mass > 1800 )
            {
                num = m_random.Int(6, 8);
            }
            if (num > 0 && !dropped)
            {
                
                if (m_componentCreature.ComponentHealth.DeathTime != null && this.m_subsystemGameInfo.TotalElapsedGameTime >= m_componentCreature.ComponentHealth.DeathTime.Value + m_componentCreature.ComponentHealth.CorpseDuration)//如果生物死亡时间并且游戏时间大于死亡时间和死亡到消逝时间之和
                {
                    // One spawn point is computed before the loop and used for every item: the
                    // body position, jittered by up to a quarter block in X and Z and raised by
                    // 1.25.
                    Vector3 position = new Vector3(m_componentCreature.ComponentBody.Position.X + m_random.Float(-0.25f, 0.25f), m_componentCreature.ComponentBody.Position.Y + 1.25f, m_componentCreature.ComponentBody.Position.Z + m_random.Float(-0.25f, 0.25f));
                    for (int i = 0; i < num; i++)
                    {
                        this.m_subsystemPickables.AddPickable(Terrain.MakeBlockValue(999, 0, 1), 1, position, new Vector3?(), new Matrix?());
                    }
                    dropped = true;
                }
            }
        }
    }
}
