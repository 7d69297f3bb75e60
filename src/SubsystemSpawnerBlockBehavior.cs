/*
 * Handles use of block 1006. When the use ray hits terrain, the held item's data value selects an
 * entity template, and that entity is created at the hit point with a random facing and a
 * SpawnDuration of 0.75. One item is then taken from the active slot, and debris particles and the
 * placing sound mark the spot. Load must run first, because it fills the audio, particle and
 * terrain fields that OnUse uses.
 */
using Engine;
using System;
using GameEntitySystem;
using TemplatesDatabase;
using ui = Engine.Input;
using render = Engine.Graphics;
namespace Game
{
	public class SubsystemSpawnerBlockBehavior : SubsystemBlockBehavior
	{
		private Random m_random = new Random();

		private SubsystemAudio m_subsystemAudio;

		private SubsystemParticles m_subsystemParticles;

		private SubsystemTerrain m_subsystemTerrain;

		/// <summary>
		/// A new array is returned on each access; 1006 equals SpawnerBlock.Index.
		/// </summary>
		public override int[] HandledBlocks => new int[1]
		{
			1006
		};

		public override bool OnUse(Ray3 ray, ComponentMiner componentMiner)
		{
			IInventory inventory = componentMiner.Inventory;
			TerrainRaycastResult? terrainRaycastResult = componentMiner.Raycast<TerrainRaycastResult>(ray, RaycastMode.Interaction, true, true, true);
			if (terrainRaycastResult.HasValue)
			{
				Vector3 vector = terrainRaycastResult.Value.HitPoint();
                // Data 0, 1 and any unknown value keep the template name "null", which names no
                // template, so nothing is spawned for them.
                string entityTemplateName = "null";
                int data = Terrain.ExtractData(componentMiner.ActiveBlockValue);
                // Data 2 to 8 map to the template names of the ItemsType members with the same
                // value.
                switch (data)
                {
                    case 2:
                        entityTemplateName = "Vagrant";
                        break;
                    case 3:
                        entityTemplateName = "Farmer";
                        break;
                    case 4:
                        entityTemplateName = "Hunter";
                        break;
                    case 5:
                        entityTemplateName = "Hunter2";
                        break;
                    case 6:
                        entityTemplateName = "Pheasant";
                        break;
                    case 7:
                        entityTemplateName = "Goat";
                        break;
                    case 8:
                        entityTemplateName = "WanderingMerchant";
                        break;
                }
                if (entityTemplateName == "null")
                {
                    return true;
                }
				CellFace cellFace = terrainRaycastResult.Value.CellFace;
				int cellValue = m_subsystemTerrain.Terrain.GetCellValue(cellFace.X, cellFace.Y, cellFace.Z);
				// The debris uses block 46's particle system, fed with the hit cell's value and
				// placed at the hit point.
				Block block = BlocksManager.Blocks[46];
				m_subsystemParticles.AddParticleSystem(block.CreateDebrisParticleSystem(m_subsystemTerrain, vector, cellValue, 1f));
				Entity entity = DatabaseManager.CreateEntity(base.Project, entityTemplateName, true);
				entity.FindComponent<ComponentFrame>(true).Position = vector;
				// Facing is a random angle between 0 and 2π around the vertical axis.
				entity.FindComponent<ComponentFrame>(true).Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, m_random.Float(0f, (float)Math.PI * 2f));
				entity.FindComponent<ComponentSpawn>(true).SpawnDuration = 0.75f;
				base.Project.AddEntity(entity);
                // One item is removed only after an entity is added, so items that spawn nothing
                // are kept.
                componentMiner.RemoveActiveTool(1);
				m_subsystemAudio.PlaySound("Audio/BlockPlaced", 1f, 0f, vector, 3f, true);
				return true;
			}
			// A miss is still reported as handled, as is the early return for items that spawn
			// nothing.
			return true;
		}

		public override void Load(ValuesDictionary valuesDictionary)
		{
			base.Load(valuesDictionary);
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
			m_subsystemParticles = base.Project.FindSubsystem<SubsystemParticles>(true);
			m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(true);
		}
	}
}
