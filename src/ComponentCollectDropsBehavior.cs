/*
 * Lets a creature with an NPC inventory gather nearby pickables each frame while its Enable
 * setting is true. Close items go straight into the inventory, and items a little farther away are
 * sent flying toward the creature. A pickable is left alone if its chunk is not loaded far enough,
 * if it is already in flight, or if the creature is dead.
 */
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentCollectDropsBehavior : Component, IUpdateable
	{
		private SubsystemAudio m_subsystemAudio;
		private SubsystemTerrain m_subsystemTerrain;
		private SubsystemPickables m_subsystemPickables;
		public ComponentCreature m_componentCreature;
		public bool enable;
		public UpdateOrder UpdateOrder
		{
			get
			{
				return UpdateOrder.Default;
			}
		}

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
			m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(true);
			m_subsystemPickables = base.Project.FindSubsystem<SubsystemPickables>(true);
			m_componentCreature = base.Entity.FindComponent<ComponentCreature>();
			enable = valuesDictionary.GetValue<bool>("Enable");
		}

		public void Update(float dt)
		{
			if (!enable)
			{
				return;
			}
			ComponentNPCInventory componentNPCInventory = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentNPCInventory>();
			foreach (Pickable pickable in m_subsystemPickables.Pickables)
			{
				TerrainChunk chunkAtCell = m_subsystemTerrain.Terrain.GetChunkAtCell(Terrain.ToCell(pickable.Position.X), Terrain.ToCell(pickable.Position.Z));
				if (componentNPCInventory != null && chunkAtCell != null && chunkAtCell.State > TerrainChunkState.InvalidContents4)
				{
					if (pickable.FlyToPosition.HasValue)
					{
						continue;
					}
					ComponentBody componentBody = m_componentCreature.ComponentBody;
					if (!(m_componentCreature.ComponentHealth.Health > 0f))
					{
						continue;
					}
					// The collection point is 0.75 above the body position. 2.5625 is 1.6 squared,
					// so the reach is 1.6 units, and it applies only while some slot can take the
					// item.
					Vector3 value = componentBody.Position + new Vector3(0f, 0.75f, 0f);
					float num = (value - pickable.Position).LengthSquared();
					if (num < 2.5625f && ComponentInventoryBase.FindAcquireSlotForItem(componentNPCInventory, pickable.Value) >= 0)
					{
						if (num < 1f)
						{
							// AcquireItems returns the count that did not fit. The pickable is
							// removed, with a sound, only when nothing is left.
							pickable.Count = ComponentInventoryBase.AcquireItems(componentNPCInventory, pickable.Value, pickable.Count);
							if (pickable.Count == 0)
							{
								pickable.ToRemove = true;
								m_subsystemAudio.PlaySound("Audio/PickableCollected", 0.7f, -0.4f, pickable.Position, 2f, false);
							}
						}
						else if (!pickable.StuckMatrix.HasValue)
						{
							// Aims ahead of a moving creature by 0.1 × distance × velocity. At
							// distance 1.2 and velocity (2,0,0) the target shifts 0.24 along X.
							// Stuck pickables are not pulled.
							pickable.FlyToPosition = value + 0.1f * MathUtils.Sqrt(num) * componentBody.Velocity;
						}
					}
				}
			}
		}
	}
}
