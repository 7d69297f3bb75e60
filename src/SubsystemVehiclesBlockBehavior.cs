/*
 * Places a vehicle entity where the use ray meets terrain, then takes one item from the active
 * slot and plays the placing sound there.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;
namespace Game
{
	/// <summary>
	/// Using item 1008 or 1009 on terrain places the Cannon or the Schooner entity there.
	/// </summary>
	public class SubsystemVehiclesBlockBehavior : SubsystemBlockBehavior
	{
		private Random m_random = new Random();

		private SubsystemAudio m_subsystemAudio;

		public override int[] HandledBlocks => new int[2]
		{
			1008,
			1009
		};
		public override bool OnUse(Ray3 ray, ComponentMiner componentMiner)
		{
			TerrainRaycastResult? terrainRaycastResult = componentMiner.Raycast<TerrainRaycastResult>(ray, RaycastMode.Interaction, true, true, true);
			if (terrainRaycastResult.HasValue)
			{
				Vector3 vector = terrainRaycastResult.Value.HitPoint();
				// Contents 1008 selects "Cannon", and any other handled contents, that is 1009,
				// selects "Schooner". No rotation is set on the new entity.
				Entity entity = DatabaseManager.CreateEntity(base.Project, (Terrain.ExtractContents(componentMiner.ActiveBlockValue) == 1008) ? "Cannon" : "Schooner", true);
				entity.FindComponent<ComponentFrame>(true).Position = vector;
				base.Project.AddEntity(entity);
				componentMiner.RemoveActiveTool(1);
				m_subsystemAudio.PlaySound("Audio/BlockPlaced", 1f, 0f, vector, 3f, true);
				return true;
			}
			// A miss returns false, so the use is not treated as handled here.
			return false;
		}

		public override void Load(ValuesDictionary valuesDictionary)
		{
			base.Load(valuesDictionary);
			// Must run before OnUse, which plays its sound through this field.
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
		}
	}
}
