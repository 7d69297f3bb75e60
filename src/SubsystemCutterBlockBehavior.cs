/*
 * Shares the pickables subsystem between two paths. OnUse raycasts for a body and lets that body's
 * ComponentWoolReg decide whether a cut happens. Update scans every live projectile each frame: an
 * owned 1004 projectile is swapped for a pickable once it is far enough away, and 1004 pickables
 * are pushed along the projectile-to-owner offset.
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
    /// Using the cutter (997) on a creature with wool cuts it, dropping one wool (998 data 0).
    /// Also turns a thrown 1004 projectile back into a pickable once it is far enough from its
    /// thrower, then pulls such pickables back each frame.
    /// </summary>
    public class SubsystemCutterBlockBehavior : SubsystemBlockBehavior, IUpdateable
    {
        private Random m_random = new Random();

        private SubsystemAudio m_subsystemAudio;

        private SubsystemPickables m_subsystemPickables;

        private SubsystemProjectiles m_subsystemProjectiles;

        private SubsystemBodies m_subsystemBodies;

        public override int[] HandledBlocks
        {
            get
            {
                return new int[] { 997 };
            }
        }

        public UpdateOrder UpdateOrder => UpdateOrder.Default;
        public override void Load(ValuesDictionary valuesDictionary)
        {
            base.Load(valuesDictionary);
            m_subsystemAudio = this.Project.FindSubsystem<SubsystemAudio>(true);
            m_subsystemPickables = Project.FindSubsystem<SubsystemPickables>(throwOnError: true);
            m_subsystemProjectiles = Project.FindSubsystem<SubsystemProjectiles>(throwOnError: true);
            m_subsystemBodies = Project.FindSubsystem<SubsystemBodies>(throwOnError: true);
        }
        public override bool OnUse(Ray3 ray, ComponentMiner componentMiner)
        {
            // The raycast looks for bodies only. A miss leaves the result null, and the ?. chain
            // then yields a null component.
            BodyRaycastResult? bodyRaycastResult = componentMiner.Raycast<BodyRaycastResult>(ray, RaycastMode.Interaction, true, true, true);
            ComponentWoolReg componentWoolReg = bodyRaycastResult?.ComponentBody.Entity.FindComponent<ComponentWoolReg>();
            // Cut() enforces the regrowth time itself, so a second use before regrowth returns
            // false and drops nothing.
            if (componentWoolReg != null && componentWoolReg.Cut())
            {
                m_subsystemPickables.AddPickable(Terrain.MakeBlockValue(998, 0, 0), 1, bodyRaycastResult.Value.ComponentBody.Position, null, null);
                return true;
            }
            return false;
        }

        public void Update(float dt)
        {
            foreach (Projectile proj in m_subsystemProjectiles.Projectiles)
            {
                // Projectiles without an owner have no point to return to, so they are skipped,
                // including the pull below.
                if (proj.Owner == null)
                {
                    continue;
                }
                // vel is the whole offset from the projectile to its owner, not a unit vector, so
                // both the launch and the pull grow with distance. At 12 units away, 12 is added
                // to the launch speed.
                Vector3 vel = proj.Owner.ComponentBody.Position - proj.Position;
                // The threshold is drawn fresh between 10 and 15 on every frame and measured from
                // 0.75 above the owner's body position.
                if (Terrain.ExtractContents(proj.Value) == 1004 && Vector3.Distance(proj.Owner.ComponentBody.Position + new Vector3(0, 0.75f, 0), proj.Position) >= m_random.Float(10, 15))
                {
                    // Launches the pickable upward at 6 plus the offset toward the owner, then
                    // marks the projectile for removal so only the pickable remains.
                    proj.Velocity = new Vector3(0, 6, 0) + vel;
                    m_subsystemPickables.AddPickable(proj.Value, 1, proj.Position, new Vector3?(proj.Velocity), null);
                    proj.ToRemove = true;
                }
                // The pull on returning pickables runs once per boomerang, for its owner's body.
                foreach (ComponentBody body in m_subsystemBodies.m_componentBodies)
                {
                    foreach (Pickable pick in m_subsystemPickables.Pickables)
                    {
                        // The pull uses the projectile's offset, not the pickable's own position.
                        // An offset of 2 at dt 0.05 adds 1 to each 1004 pickable's velocity.
                        if (Terrain.ExtractContents(pick.Value) == 1004 && body == proj.Owner.ComponentBody && Terrain.ExtractContents(proj.Value) == 1004)
                        {
                            pick.Velocity = pick.Velocity + dt * 10f * vel;
                        }
                    }
                }
            }
        }
    }
}
