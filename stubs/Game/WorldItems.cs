// Stands in for the host game's pickables and projectiles: items lying or flying in the world,
// moved each step, with the projectile's behaviors told when it is fired and when it hits.
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class WorldItem
	{
		public int Value;
		public Vector3 Position;
		public Vector3 Velocity;
		public bool ToRemove;
	}

	public class Pickable : WorldItem
	{
		public int Count;
		public Vector3? FlyToPosition;
		public Matrix? StuckMatrix;
	}

	public enum ProjectileStoppedAction
	{
		TurnIntoPickable,
		Disappear
	}

	public class Projectile : WorldItem
	{
		public ComponentCreature Owner;
		public ProjectileStoppedAction ProjectileStoppedAction;
		public bool IsIncendiary;
		public ParticleSystemBase TrailParticleSystem;
	}

	public class SubsystemPickables : Subsystem, IUpdateable
	{
		private SubsystemTerrain m_subsystemTerrain;

		public List<Pickable> Pickables = new List<Pickable>();

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		public override void Load(ValuesDictionary valuesDictionary)
		{
			m_subsystemTerrain = Project.FindSubsystem<SubsystemTerrain>(true);
		}

		public Pickable AddPickable(int value, int count, Vector3 position, Vector3? velocity = null, Matrix? stuckMatrix = null)
		{
			Pickable pickable = new Pickable { Value = value, Count = count, Position = position, Velocity = velocity ?? Vector3.Zero, StuckMatrix = stuckMatrix };
			Pickables.Add(pickable);
			return pickable;
		}

		/// <summary>
		/// A pickable with somewhere to fly moves there at 10 a second; others fall and come to rest
		/// on a solid cell.
		/// </summary>
		public void Update(float dt)
		{
			foreach (Pickable pickable in Pickables.Where(p => !p.StuckMatrix.HasValue))
			{
				if (pickable.FlyToPosition.HasValue)
				{
					Vector3 delta = pickable.FlyToPosition.Value - pickable.Position;
					if (delta.Length() <= 10f * dt)
					{
						pickable.Position = pickable.FlyToPosition.Value;
						pickable.FlyToPosition = null;
					}
					else
					{
						pickable.Position += Vector3.Normalize(delta) * 10f * dt;
					}
					continue;
				}
				pickable.Velocity += new Vector3(0f, -10f * dt, 0f);
				Vector3 position = pickable.Position + pickable.Velocity * dt;
				int below = m_subsystemTerrain.Terrain.GetCellValue(Terrain.ToCell(position.X), Terrain.ToCell(position.Y), Terrain.ToCell(position.Z));
				if (BlocksManager.Blocks[Terrain.ExtractContents(below)].IsCollidable)
				{
					position = new Vector3(pickable.Position.X, MathF.Floor(position.Y) + 1f, pickable.Position.Z);
					pickable.Velocity = Vector3.Zero;
				}
				pickable.Position = position;
			}
			Pickables.RemoveAll(p => p.ToRemove);
		}
	}

	public class SubsystemProjectiles : Subsystem, IUpdateable
	{
		private SubsystemTerrain m_subsystemTerrain;

		private SubsystemBodies m_subsystemBodies;

		private SubsystemPickables m_subsystemPickables;

		private SubsystemBlockBehaviors m_subsystemBlockBehaviors;

		public List<Projectile> Projectiles = new List<Projectile>();

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		public override void Load(ValuesDictionary valuesDictionary)
		{
			m_subsystemTerrain = Project.FindSubsystem<SubsystemTerrain>(true);
			m_subsystemBodies = Project.FindSubsystem<SubsystemBodies>(true);
			m_subsystemPickables = Project.FindSubsystem<SubsystemPickables>(true);
			m_subsystemBlockBehaviors = Project.FindSubsystem<SubsystemBlockBehaviors>(true);
		}

		/// <summary>
		/// In this stub the angularVelocity argument is ignored, so the projectile never spins; the
		/// game gives the projectile that spin.
		/// </summary>
		public Projectile FireProjectile(int value, Vector3 position, Vector3 velocity, Vector3 angularVelocity, ComponentCreature owner)
		{
			Projectile projectile = new Projectile { Value = value, Position = position, Velocity = velocity, Owner = owner };
			Projectiles.Add(projectile);
			foreach (SubsystemBlockBehavior behavior in m_subsystemBlockBehaviors.GetBlockBehaviors(Terrain.ExtractContents(value)))
			{
				behavior.OnFiredAsProjectile(projectile);
			}
			return projectile;
		}

		public void AddTrail(Projectile projectile, Vector3 offset, ParticleSystemBase particleSystem)
		{
			projectile.TrailParticleSystem = particleSystem;
		}

		/// <summary>
		/// Moves each projectile under gravity in short sub-steps. On reaching a solid cell or a
		/// body other than its owner's, its behaviors hear OnHitAsProjectile; unless one of them
		/// returns true it stops, then disappears or turns into a pickable as it is set to.
		/// </summary>
		public void Update(float dt)
		{
			foreach (Projectile projectile in Projectiles.Where(p => !p.ToRemove).ToList())
			{
				projectile.Velocity += new Vector3(0f, -10f * dt, 0f);
				Vector3 step = projectile.Velocity * dt;
				int count = (int)MathF.Ceiling(step.Length() / 0.25f) + 1;
				for (int i = 0; i < count && !projectile.ToRemove; i++)
				{
					Vector3 position = projectile.Position + step / count;
					Point3 cell = new Point3(Terrain.ToCell(position.X), Terrain.ToCell(position.Y), Terrain.ToCell(position.Z));
					bool hitsCell = BlocksManager.Blocks[Terrain.ExtractContents(m_subsystemTerrain.Terrain.GetCellValue(cell.X, cell.Y, cell.Z))].IsCollidable;
					ComponentBody body = m_subsystemBodies.m_componentBodies.FirstOrDefault(b => b.Entity != projectile.Owner?.Entity && b.Contains(position));
					if (hitsCell || body != null)
					{
						// Every terrain hit here reports face 4, whatever side the projectile came
						// in from, while the game passes the face its path actually crossed.
						Hit(projectile, hitsCell ? new CellFace(cell.X, cell.Y, cell.Z, 4) : (CellFace?)null, hitsCell ? null : body);
					}
					else
					{
						projectile.Position = position;
					}
				}
			}
			Projectiles.RemoveAll(p => p.ToRemove);
		}

		private void Hit(Projectile projectile, CellFace? cellFace, ComponentBody body)
		{
			bool destroyed = false;
			foreach (SubsystemBlockBehavior behavior in m_subsystemBlockBehaviors.GetBlockBehaviors(Terrain.ExtractContents(projectile.Value)))
			{
				destroyed |= behavior.OnHitAsProjectile(cellFace, body, projectile);
			}
			if (!destroyed && projectile.ProjectileStoppedAction == ProjectileStoppedAction.TurnIntoPickable)
			{
				m_subsystemPickables.AddPickable(projectile.Value, 1, projectile.Position);
			}
			projectile.ToRemove = true;
		}
	}
}
