/*
 * Lets creatures breed. A positive duration, which the fodder behavior sets to 10, marks the
 * creature as ready. While ready, each update counts duration down, emits particles every 1.5
 * seconds of game time, and walks toward other bodies within an 8-unit square whose entities also
 * carry this behavior, produce a cub entity and are ready too. Once the pair is close and either
 * partner is near the end of its time, the cub is placed beside this creature and both durations
 * drop to zero. Damage to this creature or to a nearby body stops the walk and ends readiness.
 */
using System;
using System.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
using System.Xml.Linq;
using Engine.Audio;
using Engine.Graphics;
using Engine.Serialization;
namespace Game
{
    public class ComponentReproduceBehavior : ComponentBehavior, IUpdateable
    {
        private SubsystemGameInfo m_subsystemGameInfo;
        private SubsystemBodies m_subsystemBodies;
        public SubsystemParticles m_subsystemParticles;
        public SubsystemTerrain m_subsystemTerrain;
        private SubsystemTime m_subsystemTime;
        private ComponentCreature m_componentCreature;
        Random m_random = new Random();
        /// <summary>
        /// Seconds of breeding state left; zero or less means not ready. Partners read and zero
        /// this field directly.
        /// </summary>
        public float duration;
        /// <summary>
        /// Template name loaded from Name. It is used for the template check in Update and for the
        /// cub name, and a value of "0" is replaced by this creature's own template name.
        /// </summary>
        string target;
        public UpdateOrder UpdateOrder => UpdateOrder.Default;
        public override float ImportanceLevel => 0f;
        /// <summary>
        /// Builds the name target plus "_Cub" only when the other body's template name equals
        /// target. Otherwise the name stays empty, and the third argument to CreateEntity is false.
        /// </summary>
        public GameEntitySystem.Entity GetCub(ComponentBody body, ComponentReproduceBehavior behavior)
        {
            string cubName = String.Empty;
            string creatureName = body.Entity.ValuesDictionary.DatabaseObject.Name;
            if(target == creatureName)
            {
                cubName = target + "_Cub";
            }
            return DatabaseManager.CreateEntity(m_subsystemGameInfo.Project, cubName, cubName.Length > 0);
        }
        public void Reproduce(GameEntitySystem.Entity cub)
        {
            // The cub goes at a random offset of up to 1.25 units on X and Z from this creature,
            // with a random facing about the vertical axis.
            Vector3 position = m_componentCreature.ComponentBody.Position + new Vector3(m_random.Float(-1.25f, 1.25f), 0f, m_random.Float(-1.25f, 1.25f));
            cub.FindComponent<ComponentFrame>(true).Position = position;
            cub.FindComponent<ComponentFrame>(true).Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, m_random.Float(0f, (float)Math.PI * 2f));
            cub.FindComponent<ComponentSpawn>(true).SpawnDuration = 3;
            Project.AddEntity(cub);
        }
        public void Update(float dt)
        {
            DynamicArray<ComponentBody> bodies = new DynamicArray<ComponentBody>();
            // An entity is built from target on each update only to test the result for null. It
            // is never added to the project, and a null result ends the update before the "0"
            // substitution below.
            if (DatabaseManager.CreateEntity(m_subsystemGameInfo.Project, target, true) == null)
            {
                return;
            }
            if(target == "0")
            {
                target = m_componentCreature.ComponentBody.Entity.ValuesDictionary.DatabaseObject.Name;
            }
            // Collects bodies in a 16-by-16 square on X and Z centred on this creature. The loop
            // below skips this creature's own body.
            m_subsystemBodies.FindBodiesInArea(new Vector2(m_componentCreature.ComponentBody.Position.X, m_componentCreature.ComponentBody.Position.Z) - new Vector2(8f), new Vector2(m_componentCreature.ComponentBody.Position.X, m_componentCreature.ComponentBody.Position.Z) + new Vector2(8f), bodies);
            ComponentPathfinding pathFinding = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentPathfinding>();
            // duration counts down by dt, and once it reaches zero or below the whole block is
            // skipped.
            if (duration > 0)
            {
                duration -= dt;
                if (m_subsystemTime.PeriodicGameTimeEvent(1.5, 0.0))
                {
                    m_subsystemParticles.AddParticleSystem(new KillParticleSystem(m_subsystemTerrain, m_componentCreature.ComponentBody.Position, 1f));
                }
                foreach (ComponentBody cb in bodies)
                {
                    ComponentReproduceBehavior cBehavior = cb.Entity.FindComponent<ComponentReproduceBehavior>();
                    if (cb != m_componentCreature.ComponentBody && cBehavior != null)
                    {
                        GameEntitySystem.Entity cub = GetCub(cb, cBehavior);
                        // When several partners are ready, each later one in the list overwrites
                        // the destination set for earlier ones.
                        if (cub != null && duration > 0 && cBehavior.duration > 0)
                        {
                            pathFinding.SetDestination(cb.Position, m_componentCreature.ComponentBody.Entity.FindComponent<ComponentLocomotion>().WalkSpeed, 5f, 0, true, false, true, null);
                            // Mating waits until the pair is within 1.75 units and one partner has
                            // at most a second left. If both got 10 seconds at the same moment,
                            // the cub appears in their last second even if they met sooner.
                            if (Vector3.Distance(m_componentCreature.ComponentBody.Position, cb.Position) <= 1.75f && System.Math.Min(duration, cBehavior.duration) <= 1)
                            {
                                Reproduce(cub);
                                // Zeroing both durations stops the partner's own update from
                                // producing a second cub from the same pairing.
                                duration = 0;
                                cBehavior.duration = 0;
                            }
                        }
                    }
                    // Damage to any nearby body with health, or to this creature, stops the walk and
                    // ends the breeding state.
                    if (cb.Entity.FindComponent<ComponentHealth>()?.HealthChange < 0 || m_componentCreature.ComponentBody.Entity.FindComponent<ComponentHealth>().HealthChange < 0)
                    {
                        pathFinding.Stop();
                        duration = 0;
                    }
                }
            }
        }
        public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
        {
            m_subsystemGameInfo = base.Project.FindSubsystem<SubsystemGameInfo>(throwOnError: true);
            m_subsystemBodies = base.Project.FindSubsystem<SubsystemBodies>(throwOnError: true);
            m_componentCreature = base.Entity.FindComponent<ComponentCreature>(throwOnError: true);
            m_subsystemParticles = Project.FindSubsystem<SubsystemParticles>(true);
            m_subsystemTerrain = Project.FindSubsystem<SubsystemTerrain>(true);
            m_subsystemTime = Project.FindSubsystem<SubsystemTime>(true);
            target = valuesDictionary.GetValue<string>("Name");
        }
    }
}
