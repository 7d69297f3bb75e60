/*
 * Behavior for projectile block 749. On firing, it adds a white smoke trail and makes the
 * projectile incendiary and set to disappear when it stops. On a hit, it measures the distance
 * from the hit cell to the shooter's body. Beyond 5 units it adds an explosion whose strength
 * grows with the square of that distance and requests lightning strikes at the cell.
 */
using System;
using Engine;
using Engine.Dsp;
using Engine.Graphics;
using Engine.Media;
using Engine.Audio;
using GameEntitySystem;
using TemplatesDatabase;
using System.Xml.Linq;

namespace Game
{
    public class SubsystemNewBulletBlockBehavior : SubsystemBlockBehavior
    {
        public SubsystemTerrain m_subsystemTerrain;

        public SubsystemExplosions m_subsystemExplosions;

        public SubsystemProjectiles m_subsystemProjectiles;

        public SubsystemAudio m_subsystemAudio;

        SubsystemSky m_subsystemSky;

        public Random m_random = new Random();

        public override int[] HandledBlocks
        {
            get
            {
                return new int[] { 749 };
            }
        }
        public override void OnFiredAsProjectile(Projectile projectile)
        {
            this.m_subsystemProjectiles.AddTrail(projectile, Vector3.Zero, new SmokeTrailParticleSystem(20, 0.5f, float.MaxValue, Color.White));
            projectile.ProjectileStoppedAction = ProjectileStoppedAction.Disappear;
            projectile.IsIncendiary = true;
        }
        public override bool OnHitAsProjectile(CellFace? cellFace, ComponentBody componentBody, WorldItem worldItem)
        {
            // proj is used only for its owner, whose body position is the reference point for the
            // range.
            Projectile proj = worldItem as Projectile;
            int x = Terrain.ToCell(worldItem.Position.X);
            int y = Terrain.ToCell(worldItem.Position.Y);
            int z = Terrain.ToCell(worldItem.Position.Z);
            Vector3 blockPos = new Vector3(x, y, z);
            float dist = Vector3.Distance(blockPos, proj.Owner.ComponentBody.Position);
            // Strength is zero below 10 units and distance squared over 4 from there on: 10 units
            // gives 25 and 20 units gives 100. Between 5 and 10 units an explosion of strength 0
            // is still added.
            float newExplosionStrength = (dist >= 10 ? dist * dist / 4: 0f);
            // Hits within 5 units neither explode nor call lightning.
            if (dist > 5f)
            {
                m_subsystemExplosions.AddExplosion(x, y, z, newExplosionStrength, false, false);
                for(int i = 0; i < 5; i++)
                {
                        m_subsystemSky.MakeLightningStrike(blockPos);
                }
            }
            return true;
        }
        public override void Load(ValuesDictionary valuesDictionary)
        {
            base.Load(valuesDictionary);
            this.m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(true);
            this.m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
            this.m_subsystemProjectiles = base.Project.FindSubsystem<SubsystemProjectiles>(true);
            this.m_subsystemExplosions = base.Project.FindSubsystem<SubsystemExplosions>(true);
            this.m_subsystemSky = base.Project.FindSubsystem<SubsystemSky>(true);
        }
    }
}
