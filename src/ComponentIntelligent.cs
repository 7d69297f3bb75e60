/*
 * Adds extra behaviour to a creature, driven by its template. Load reads capability flags and
 * semicolon-separated id lists, and Update, called each frame, runs only the routines those flags
 * enable. Hoe, Sow and DigBlocks all act on the shared cell x0, y0, z0, which UpdateCoord moves
 * across a 3x3 grid around the body before they run. Ranged combat is a chain: RemoteAttack checks
 * the chase target and stores the projectile in value and its source in ammoSlot. Aiming then
 * waits until m_nextUpdateTime, and Fire launches, uses up ammunition and clears value. FindBlocks
 * and FindDrops only steer pathfinding toward matches.
 */
using System;
using Engine;
using System.Collections.Generic;
using System.Globalization;
using TemplatesDatabase;
using System.Linq;
using GameEntitySystem;

namespace Game
{
	/// <summary>
	/// Implements IUpdateable so Update runs every frame at the default order. As a behavior it
	/// reports an importance level of 0, and all the work shown here happens in Update.
	/// </summary>
	public class ComponentIntelligent : ComponentBehavior, IUpdateable
	{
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

		/// <summary>
		/// Its Position and Matrix are the reference for every cell scan, door ray, launch point
		/// and pickup distance below.
		/// </summary>
		public ComponentBody m_componentBody;

		private ComponentCreature m_componentCreature;

		private ComponentChaseBehavior m_componentChaseBehavior;

		private ComponentNPCInventory m_componentNPCInventory;

		private ComponentInventory m_componentInventory;

		private SubsystemTerrain m_subsystemTerrain;

		private SubsystemPickables m_subsystemPickables;

		private SubsystemProjectiles m_subsystemProjectiles;

		private SubsystemParticles m_subsystemParticles;

		private SubsystemAudio m_subsystemAudio;

		private SubsystemNoise m_subsystemNoise;

		private SubsystemSoundMaterials m_subsystemSoundMaterials;

		private SubsystemTime m_subsystemTime;

		private SubsystemBodies m_subsystemBodies;

		private SubsystemGameInfo m_subsystemGameInfo;

		private SubsystemStrawBlockBehavior m_subsystemStrawBlockBehavior;

		/// <summary>
		/// x0, y0, z0 hold the work cell chosen by UpdateCoord and read by Update, Hoe, Sow and
		/// DigBlocks. They stay at 0 until UpdateCoord first runs.
		/// </summary>
		private int x0;

		private int y0;

		private int z0;

		/// <summary>
		/// Cycles through 1 to 9, and UpdateCoord maps each value to one of the nine cells around
		/// the body.
		/// </summary>
		public int SowMode;

        /// <summary>
        /// Compared against "Player" throughout. That camp draws ammunition and seeds from the NPC
        /// inventory and keeps summoning enabled, while any other camp gets generated items and an
        /// inventory cleared every frame.
        /// </summary>
        public string camp;

		/// <summary>
		/// Set by DropSack, so the sack is dropped at most once per creature.
		/// </summary>
		public bool dropped;

		public bool halting;
		
		/// <summary>
		/// Game time before which Aiming will not call Fire, which spaces shots m_ChargeTime apart.
		/// </summary>
		public double m_nextUpdateTime;
		
		/// <summary>
		/// Distance to the chase target, set by RemoteAttack and read by Fire for the upward aim
		/// correction.
		/// </summary>
		public float m_distance;
		
		/// <summary>
		/// Serves both as the delay until the next shot and as the input to projectile speed in
		/// Fire. RemoteAttack overwrites it on each call according to the held item and distance.
		/// </summary>
		public double m_ChargeTime = 3.0;
		private Engine.Random m_random = new Engine.Random();
		/// <summary>
		/// Block value of the projectile that RemoteAttack has picked. A value of 0 means there is
		/// nothing to fire, and Fire sets it back to 0 after each shot.
		/// </summary>
		public int value;
		/// <summary>
		/// Set to 1 whenever RemoteAttack picks ammunition and back to -1 by Fire.
		/// </summary>
		public int prere = -1;
		/// <summary>
		/// HuntForTargets runs only when both this flag and isHunter are true. Only this flag, not
		/// isHunter, is written back by Save.
		/// </summary>
		public bool autoFindTarget;
		public bool isHunter;
		
		private bool canSow;
		
		private bool canUseRake;
		
		private bool canUseBow;
		
		private bool canUseCrossbow;
		
		private bool canUseMusket;
		
		private bool canUseThrowables;
		
		/// <summary>
		/// digBlocks, findBlocks and findDrops are semicolon-separated integer lists. Each piece is
		/// parsed with int.Parse, and a piece that is not an integer throws. Only positive ids are
		/// kept, and a null or empty string turns the matching routine off in Update.
		/// </summary>
		private string digBlocks;
		
		private string findBlocks;
		
		private string findDrops;

        /// <summary>
        /// Caches components and subsystems once; the true argument makes each lookup required.
        /// Every flag and id list is then read from the values dictionary. Save writes only Camp
        /// and AutoFindTarget, so the other flags always come from the template on each load.
        /// </summary>
        public override void Load(ValuesDictionary valuesDictionary, GameEntitySystem.IdToEntityMap idToEntityMap)
        {
            base.Load(valuesDictionary, idToEntityMap);
			
            m_componentBody = base.Entity.FindComponent<ComponentBody>(true);
			
            m_componentCreature = base.Entity.FindComponent<ComponentCreature>(true);
			
			m_componentChaseBehavior = base.Entity.FindComponent<ComponentChaseBehavior>(true);
			
			m_componentNPCInventory = base.Entity.FindComponent<ComponentNPCInventory>(true);
			
			m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(true);
			
			m_subsystemPickables = base.Project.FindSubsystem<SubsystemPickables>(true);
			
			m_subsystemProjectiles = base.Project.FindSubsystem<SubsystemProjectiles>(true);
			
			m_subsystemParticles = base.Project.FindSubsystem<SubsystemParticles>(true);
			
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
			
			m_subsystemNoise = base.Project.FindSubsystem<SubsystemNoise>(true);
			
			m_subsystemSoundMaterials = base.Project.FindSubsystem<SubsystemSoundMaterials>(true);
			
			m_componentInventory = base.Entity.FindComponent<ComponentInventory>(true);
			
			m_subsystemTime = base.Project.FindSubsystem<SubsystemTime>(true);

		    m_subsystemBodies = base.Project.FindSubsystem<SubsystemBodies>(true);

		    m_subsystemGameInfo = base.Project.FindSubsystem<SubsystemGameInfo>(true);

			m_subsystemStrawBlockBehavior = base.Project.FindSubsystem<SubsystemStrawBlockBehavior>(true);
			
			// Starting at 1 means the first work cell is the one at offset (-1, -1).
			this.SowMode = 1;
			
			this.camp = valuesDictionary.GetValue<string>("Camp");
			
			this.isHunter = valuesDictionary.GetValue<bool>("IsHunter");
			
			this.autoFindTarget = valuesDictionary.GetValue<bool>("AutoFindTarget");
			
			this.canSow = valuesDictionary.GetValue<bool>("CanSow");
			
			this.canUseRake = valuesDictionary.GetValue<bool>("CanUseRake");
			
			this.canUseBow = valuesDictionary.GetValue<bool>("CanUseBow");
			
			this.canUseCrossbow = valuesDictionary.GetValue<bool>("CanUseCrossbow");
			
			this.canUseMusket = valuesDictionary.GetValue<bool>("CanUseMusket");
			
			this.canUseThrowables = valuesDictionary.GetValue<bool>("CanUseThrowables");
			
			this.digBlocks = valuesDictionary.GetValue<string>("DigBlocks");
			
			this.findBlocks = valuesDictionary.GetValue<string>("FindBlocks");
			
			this.findDrops = valuesDictionary.GetValue<string>("FindDrops");
        }
		
        /// <summary>
        /// Only camp and autoFindTarget are persisted, so a changed camp or hunting switch survives
        /// a reload while everything else is reread from the template.
        /// </summary>
        public override void Save(ValuesDictionary valuesDictionary, GameEntitySystem.EntityToIdMap entityToIdMap)
        {
            valuesDictionary.SetValue<string>("Camp", this.camp);
			
			valuesDictionary.SetValue<bool>("AutoFindTarget", this.autoFindTarget);
        }

        public void Update(float dt)
        {	
			// Once the corpse has lasted its full duration, DropSack runs. For example, with a
			// death at 100 s and a corpse duration of 10 s, the sack drops when elapsed game time
			// reaches 110 s. The dropped flag stops any repeat.
			if (!this.dropped) {
                if (m_componentCreature.ComponentHealth.DeathTime.HasValue) {
                    if (m_subsystemGameInfo.TotalElapsedGameTime >= m_componentCreature.ComponentHealth.DeathTime.Value + m_componentCreature.ComponentHealth.CorpseDuration)
                        this.DropSack();
                }
            }
			// These lookups run every frame without the required flag. The herd, summon, spawn and
			// collect components are used right away, so the entity is expected to have them.
			ComponentPathfinding pathfinding = m_componentBody.Entity.FindComponent<ComponentPathfinding>();
			ComponentHerdBehavior componentHerdBehavior = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentHerdBehavior>();
			ComponentSummonBehavior componentSummonBehavior = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentSummonBehavior>();
			ComponentSpawn componentSpawn = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentSpawn>();
			ComponentCollectDropsBehavior componentCollectDrops = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentCollectDropsBehavior>();
			
			// Re-synced every frame, so a change to camp takes effect on the next update. The
			// player camp turns summoning on and auto-despawn off, and drop collection is on
			// whenever findDrops is non-empty.
			componentHerdBehavior.HerdName = this.camp;
			componentSummonBehavior.m_isEnabled = (camp == "Player");
			componentSpawn.AutoDespawn = !(camp == "Player");
			componentCollectDrops.enable = !string.IsNullOrEmpty(findDrops);
			// A dead NPC does no more work.
			if (m_componentCreature.ComponentHealth.Health <= 0f) {
				return;
			}
			// The work cell only moves when a routine that uses it is enabled. Otherwise x0, y0,
			// z0 keep their last values and the cell reads below still use them.
			if(this.canSow || this.canUseRake || !string.IsNullOrEmpty(this.digBlocks)) {
				UpdateCoord();
			}
			// The contents of the work cell and of the cell above it are passed on to Hoe and Sow,
			// so both act on the same cell within one update.
			int aboveValue = m_subsystemTerrain.Terrain.GetCellValue(x0, y0+1, z0);
			int cellValue = m_subsystemTerrain.Terrain.GetCellValue(x0, y0, z0);
			int aboveContents = Terrain.ExtractContents(aboveValue);
			int cellContents = Terrain.ExtractContents(cellValue);
			// The ranged attack runs before HuntForTargets in each frame, so it acts on the target
			// left by the previous frame's hunt.
			if(this.canUseBow || this.canUseCrossbow || this.canUseMusket || this.canUseThrowables) {
				RemoteAttack();
			}
			if(isHunter && autoFindTarget) {
				HuntForTargets();
			}
			if(this.canUseRake) {
				Hoe(cellContents);
			}
			if(this.canSow) {
				Sow(aboveValue, cellValue, aboveContents, cellContents);
			}
			if(this.canUseThrowables) {
				AutoLoadThrowables();
			}
			if(!string.IsNullOrEmpty(this.digBlocks)) {
				DigBlocks();
			}
			if(!string.IsNullOrEmpty(this.findBlocks)) {
				FindBlocks(pathfinding);
			}
			if(!string.IsNullOrEmpty(this.findDrops)) {
				FindDrops(pathfinding);
			}
			// Door handling runs for every living NPC, whatever flags it has.
			OpenDoor(dt);
			// Outside the player camp the NPC keeps nothing in its NPC inventory, except for an
			// entity whose template is named WanderingMerchant. The non-player branches of
			// RemoteAttack and Sow take nothing from this inventory.
			if((this.camp != "Player") && m_componentBody.Entity.ValuesDictionary.DatabaseObject.Name != "WanderingMerchant") {
				BasicFunctions.ClearInventory(m_componentNPCInventory);
			}
        }
		
		/// <summary>
		/// Casts gathering rays forward and backward through the entity's ComponentMiner. Unless
		/// both rays hit terrain the method does nothing, and only the forward hit is examined. For
		/// example, a door center 2 away gets only the push, while one 0.8 away is also opened.
		/// </summary>
		public void OpenDoor(float dt) {
			SubsystemDoorBlockBehavior subsystemDoorBlockBehavior = m_subsystemTerrain.Project.FindSubsystem<SubsystemDoorBlockBehavior>();
			Ray3 ray = new Ray3(m_componentBody.Position, this.m_componentBody.Matrix.Forward);
			Ray3 backRay = new Ray3(m_componentBody.Position, -this.m_componentBody.Matrix.Forward);
			TerrainRaycastResult? terrainRaycastResult = m_componentBody.Entity.FindComponent<ComponentMiner>().Raycast<TerrainRaycastResult>(ray, RaycastMode.Gathering, true, true, true);
			TerrainRaycastResult? backRaycastResult = m_componentBody.Entity.FindComponent<ComponentMiner>().Raycast<TerrainRaycastResult>(backRay, RaycastMode.Gathering, true, true, true);
			if (!terrainRaycastResult.HasValue || !backRaycastResult.HasValue) {
				return;
			}
			int cellValue = this.m_subsystemTerrain.Terrain.GetCellValue(terrainRaycastResult.Value.CellFace.X, terrainRaycastResult.Value.CellFace.Y, terrainRaycastResult.Value.CellFace.Z);
			Vector3 doorCenter = new Vector3(terrainRaycastResult.Value.CellFace.X + 0.5f, terrainRaycastResult.Value.CellFace.Y + 0.5f, terrainRaycastResult.Value.CellFace.Z + 0.5f);
			// Within 2.5 of a door of ids 56-58 the body is pushed forward each frame, scaled by
			// dt. Within 1 the door is opened. Doors other than 56 are left alone while
			// electrically connected.
			if (Vector3.Distance(m_componentBody.Position, doorCenter) <= 2.5f) {
				if (terrainRaycastResult.HasValue) {
                    if (Terrain.ExtractContents(cellValue) == 56 ||
                        Terrain.ExtractContents(cellValue) == 57 ||
                        Terrain.ExtractContents(cellValue) == 58) {
                        // The push grows with frame time. At dt = 0.05 it adds 0.5 to velocity
                        // along the facing direction in each frame spent inside the 2.5 radius.
                        m_componentBody.Velocity += dt * 10f * this.m_componentBody.Matrix.Forward;
                        if (Vector3.Distance(m_componentBody.Position, doorCenter) <= 1f) {
                            if (Terrain.ExtractContents(cellValue) != 56) {
                                if (subsystemDoorBlockBehavior.IsDoorElectricallyConnected(terrainRaycastResult.Value
                                        .CellFace.X, terrainRaycastResult.Value.CellFace.Y,
                                        terrainRaycastResult.Value.CellFace.Z)) {
                                    return;
                                }
                            }
                            // Passing true opens the door at the forward hit cell.
                            subsystemDoorBlockBehavior.OpenCloseDoor(terrainRaycastResult.Value.CellFace.X,
                                terrainRaycastResult.Value.CellFace.Y, terrainRaycastResult.Value.CellFace.Z, true);
                        } else {
                            return;
                        }
                    }
                } else {
                    return;
                }
			}
		}
		
		/// <summary>
		/// Searches a 14 by 14 square on the XZ plane centred on the body (±7 on X and Z) with no
		/// height limit. Each qualifying body is handed to the chase behavior in turn.
		/// </summary>
		public void HuntForTargets() {
			DynamicArray<ComponentBody> dynamicArray = new DynamicArray<ComponentBody>();
			base.Project.FindSubsystem<SubsystemBodies>().FindBodiesInArea(new Vector2(this.m_componentCreature.ComponentBody.Position.X, this.m_componentCreature.ComponentBody.Position.Z) - new Vector2(7f), new Vector2(this.m_componentCreature.ComponentBody.Position.X, this.m_componentCreature.ComponentBody.Position.Z) + new Vector2(7f), dynamicArray);
			foreach(ComponentBody componentBody in dynamicArray) {
				// Players, other NPCs of this type, members of the player herd and bodies that are
				// not living creatures are never hunted. Every other body in range is passed to
				// Attack, so the last one attacked wins.
				if(componentBody.Entity.FindComponent<ComponentPlayer>() == null && componentBody.Entity.FindComponent<ComponentIntelligent>() == null) {
					// A body without a herd passes the first test, since null differs from
					// "Player". A body without a creature fails the second, because a null health
					// never compares greater than 0.
					if(componentBody.Entity.FindComponent<ComponentHerdBehavior>()?.HerdName != "Player" && componentBody.Entity.FindComponent<ComponentCreature>()?.ComponentHealth.Health > 0f) {
						m_componentChaseBehavior.Attack(componentBody.Entity.FindComponent<ComponentCreature>(), 20f, 20f, true);
					}
				}
			}
		}
		
		/// <summary>
		/// Moves the first throwable stack found in NPC slots 0 to SlotsCount-2 into hand slot 0 of
		/// m_componentInventory. It does this only when the hand slot is empty and the last NPC
		/// slot has a count of 0. The whole stack moves, the source slot is zeroed, and at most one
		/// stack moves per call.
		/// </summary>
		public void AutoLoadThrowables() {
			for(int i = 0; i < m_componentNPCInventory.SlotsCount-1; i++) {
				if(m_componentNPCInventory.m_slots[m_componentNPCInventory.SlotsCount-1].Count == 0) {
					if(m_componentInventory.m_slots[0].Value == 0) {
						if(BlocksManager.Blocks[Terrain.ExtractContents(m_componentNPCInventory.m_slots[i].Value)].Behaviors.Contains("ThrowableBlockBehavior")) {
							m_componentInventory.m_slots[0].Value = m_componentNPCInventory.m_slots[i].Value;
							m_componentInventory.m_slots[0].Count = m_componentNPCInventory.m_slots[i].Count;
							m_componentNPCInventory.m_slots[i].Count = 0;
							m_componentNPCInventory.m_slots[i].Value = 0;
							return;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns early with no target, when this creature or the target is dead, when both share
		/// a herd name, or at 10 or more distance. Otherwise it picks the charge time and the
		/// projectile, then aims from a point near the eye.
		/// </summary>
		public void RemoteAttack() {
			int heldValue = base.Entity.FindComponent<ComponentInventory>().m_slots[0].Value;
			if (this.m_componentChaseBehavior.m_target == null) {
				return;
			}
			if (this.m_componentCreature.ComponentHealth.Health <= 0f) {
				return;
			}
			this.m_distance = Vector3.Distance(this.m_componentBody.Position, this.m_componentChaseBehavior.m_target.ComponentBody.Position);
			ComponentHerdBehavior componentHerdBehavior = this.m_componentCreature.ComponentBody.Entity.FindComponent<ComponentHerdBehavior>();
			ComponentHerdBehavior targetHerdBehavior = (this.m_componentChaseBehavior.m_target != null) ? this.m_componentChaseBehavior.m_target.ComponentBody.Entity.FindComponent<ComponentHerdBehavior>() : null;
			if (componentHerdBehavior != null && targetHerdBehavior != null && componentHerdBehavior.HerdName == targetHerdBehavior.HerdName) {
				return;
			}
			if (this.m_componentChaseBehavior.m_target.ComponentHealth.Health <= 0f) {
				return;
			}
			if (this.m_distance >= 10f) {
				return;
			}
			this.m_distance = Vector3.Distance(this.m_componentBody.Position, this.m_componentChaseBehavior.m_target.ComponentBody.Position);
			int heldContents = Terrain.ExtractContents(heldValue);
			// Each held id has its own charge range, shorter within 3 of the target. For example,
			// holding id 200 at distance 5 gives a random charge of 4 to 5 s.
			if (heldContents == 191) {
				this.m_ChargeTime = ((this.m_distance <= 3) ? this.m_random.Float(1f, 2f) : this.m_random.Float(3f, 4f));
			}
			if (heldContents == 200) {
				this.m_ChargeTime = ((this.m_distance <= 3) ? this.m_random.Float(2f, 3f) : this.m_random.Float(4f, 5f));
			}
			if (heldContents == 212) {
				this.m_ChargeTime = ((this.m_distance <= 3) ? this.m_random.Float(3f, 4f) : this.m_random.Float(5f, 7f));
			}
			// ammoSlot stays -1 when no ammunition is found. A player-camp NPC with no matching item
			// leaves value at 0, so the Aiming call below is skipped.
			int ammoSlot = -1;
			this.value = 0;
			// The player camp takes the first matching slot in order. Held id 191 needs id 192
			// with data outside 5 to 7, held id 200 needs id 192 with data 5 to 7, and held id 212
			// needs id 214. Each also needs its own canUse flag.
			if (this.camp == "Player") {
				int i = 0;
				while (i < m_componentNPCInventory.SlotsCount) {
					int slotValue = m_componentNPCInventory.GetSlotValue(i);
					int data = Terrain.ExtractData(slotValue);
					if (heldContents == 191 && this.canUseBow && Terrain.ExtractContents(slotValue) == 192 && (data < 5 || data > 7)) {
						this.value = slotValue;
						ammoSlot = i;
						this.prere = 1;
						break;
					} else if (heldContents == 200 && this.canUseCrossbow && Terrain.ExtractContents(slotValue) == 192 && (data >= 5 && data <= 7)) {
						this.value = slotValue;
						ammoSlot = i;
						this.prere = 1;
						break;
					} else if (heldContents == 212 && this.canUseMusket && Terrain.ExtractContents(slotValue) == 214) {
						this.value = slotValue;
						ammoSlot = i;
						this.prere = 1;
						break;
					}
					i++;
				}
				// A throwable in the hand overrides any slot found above. Its own stack is fired,
				// with ammoSlot -2 and a fixed 2 s charge.
				if (BlocksManager.Blocks[heldContents].Behaviors.Contains("ThrowableBlockBehavior") && this.canUseThrowables) {
					this.m_ChargeTime = 2;
					this.value = m_componentInventory.m_slots[0].Value;
					ammoSlot = -2;
					this.prere = 1;
				}
			} else {
				// NPCs outside the player camp fire generated ammunition and never use up
				// inventory, which is why ammoSlot is -1.
				if (heldContents == 191 && this.canUseBow) {
					this.value = Terrain.MakeBlockValue(192, 0, 2);
				}
				if (heldContents == 200 && this.canUseCrossbow) {
					this.value = Terrain.MakeBlockValue(192, 0, 5);
				}
				if (heldContents == 212 && this.canUseMusket) {
					this.value = Terrain.MakeBlockValue(214, 0, 1);
				}
				ammoSlot = -1;
				this.prere = 1;
				if (BlocksManager.Blocks[heldContents].Behaviors.Contains("ThrowableBlockBehavior") && this.canUseThrowables) {
					this.m_ChargeTime = 2;
					this.value = m_componentInventory.m_slots[0].Value;
					ammoSlot = -2;
				}
			}
			if (this.m_componentChaseBehavior.m_target != null) {
				if (this.m_componentCreature.ComponentHealth.Health > 0f && this.m_componentChaseBehavior.m_target.ComponentHealth.Health > 0f) {
					// The launch point sits 0.3 to the right of the eye, 0.2 below it and 0.2 in
					// front of it.
					Vector3 launchPosition = this.m_componentCreature.ComponentCreatureModel.EyePosition + this.m_componentCreature.ComponentBody.Matrix.Right * 0.3f - this.m_componentCreature.ComponentBody.Matrix.Up * 0.2f + this.m_componentCreature.ComponentBody.Matrix.Forward * 0.2f;
					// A random offset is added to the target position before normalising, so
					// repeated shots scatter around the target.
					Vector3 direction = Vector3.Normalize(this.m_componentChaseBehavior.m_target.ComponentBody.Position - launchPosition + this.m_random.Vector3((this.m_distance < 10f) ? 0.4f : 1f));
					if (this.value > 0) {
                        Aiming(launchPosition, direction, ammoSlot);
                    }
				}
			}
		}
		
		/// <summary>
		/// Sets the arm pose from the held id on every call: one pose for id 191, one for ids 200
		/// and 212, and an overhead pose for anything else. Fire is called only once game time
		/// reaches m_nextUpdateTime. For example, a shot at 50.0 s with a charge of 3.5 s blocks
		/// the next one until 53.5 s.
		/// </summary>
		public void Aiming(Vector3 position, Vector3 direction, int ammoSlot) {
			StateMachine stateMachine = new StateMachine();
			ComponentInventory componentInventory = base.Entity.FindComponent<ComponentInventory>();
			int heldContents = Terrain.ExtractContents(componentInventory.m_slots[0].Value);
			if (heldContents == 191) {
				m_componentCreature.ComponentCreatureModel.AimHandAngleOrder = 1.2f;
				m_componentCreature.ComponentCreatureModel.InHandItemOffsetOrder = new Vector3(0f, 0f, 0f);
				m_componentCreature.ComponentCreatureModel.InHandItemRotationOrder = new Vector3(0f, -0.2f, 0f);
			}
			if (heldContents == 200 || heldContents == 212) {
				m_componentCreature.ComponentCreatureModel.AimHandAngleOrder = 1.4f;
				m_componentCreature.ComponentCreatureModel.InHandItemOffsetOrder = new Vector3(-0.08f, -0.08f, 0.07f);
				m_componentCreature.ComponentCreatureModel.InHandItemRotationOrder = new Vector3(-1.7f, 0f, 0f);
			}
			if (heldContents != 191 && heldContents != 200 && heldContents != 212) {
				m_componentCreature.ComponentCreatureModel.AimHandAngleOrder = 3.2f;
				m_componentCreature.ComponentCreatureModel.InHandItemOffsetOrder = new Vector3(0f, -0.25f, 0f);
				m_componentCreature.ComponentCreatureModel.InHandItemRotationOrder = new Vector3(3.14159f, 0f, 0f);
			}
			if (this.m_subsystemTime.GameTime >= this.m_nextUpdateTime) {
				this.Fire(position, direction, ammoSlot);
				// The next shot is scheduled from the charge time current at this shot.
				// RemoteAttack may pick a new value before then, but that does not move this
				// deadline.
				this.m_nextUpdateTime = this.m_subsystemTime.GameTime + m_ChargeTime;
				stateMachine.Update();
			}
		}
		
		public void Fire(Vector3 position, Vector3 direction, int ammoSlot) {
            float spread = 0.15f;
            // Speed is 40 times the square root of half the charge time. A 2 s charge gives speed
            // 40, and a 1 s charge gives about 28.3.
            float speed = MathUtils.Lerp(0f, 40f, MathUtils.Pow((float)this.m_ChargeTime / 2, 0.5f));
            string text = string.Empty;
            // Only the exact value generated for the musket (id 214, data 1) counts here. A ball
            // with other data taken from the NPC inventory fires as a single projectile.
            bool isMusketBall = this.value == Terrain.MakeBlockValue(214, 0, 1);
            bool isMusket = false;
            int heldContents = Terrain.ExtractContents(base.Entity.FindComponent<ComponentInventory>().m_slots[0].Value);
            if (heldContents == 191) {
                text = "Audio/Bow";
            }
            if (heldContents == 200) {
                text = "Audio/CrossbowBoing";
            }
            if (heldContents == 212) {
                text = "Audio/MusketFire";
                isMusket = true;
            }
            int i = 0;
            // A musket ball becomes six projectiles of id 214 with data 2, each jittered on its
            // own. Any other value is fired once, unchanged.
            while (i < (isMusketBall ? 6 : 1)) {
                // Each projectile gets its own random jitter of up to ±0.15 on Y and Z before
                // scaling. It also gets an upward term of 8 * m_distance / speed. For example,
                // a target 8 away at speed 40 adds 1.6 upward to make up for drop.
                m_subsystemProjectiles.FireProjectile(isMusketBall ? Terrain.MakeBlockValue(214, 0, 2) : value, position,
                    (direction + new Vector3(0f, m_random.Float(-1f * spread, spread), m_random.Float(-1f * spread, spread))) * speed +
                    new Vector3(0f, 8f * m_distance / speed, 0f), Vector3.Zero, m_componentCreature);
                i++;
            }
            m_subsystemAudio.PlaySound(text, 1.5f, 0f, m_componentCreature.ComponentBody.Position, 4f, true);
            // The musket alone adds gun smoke 0.3 in front of the launch point and a noise of
            // loudness 1 that carries 40.
            if (isMusket) {
                m_subsystemParticles.AddParticleSystem(new GunSmokeParticleSystem(this.m_subsystemTerrain, position + 0.3f * this.m_componentBody.Matrix.Forward, this.m_componentBody.Matrix.Forward));
                this.m_subsystemNoise.MakeNoise(this.m_componentCreature.ComponentBody.Position, 1f, 40f);
            }
            this.prere = -1;
            this.value = 0;
            // ammoSlot encodes where the ammunition came from. An index of 0 or more means an NPC
            // inventory slot, which loses one item. -2 means the hand slot of m_componentInventory. -1
            // means nothing is consumed.
            if (ammoSlot >= 0) {
                this.m_componentNPCInventory.RemoveSlotItems(ammoSlot, 1);
            }
            if (ammoSlot == -2) {
                this.m_componentInventory.m_slots[0].Count--;
                if (this.m_componentInventory.m_slots[0].Count <= 0) {
                    this.m_componentInventory.m_slots[0].Value = 0;
                }
            }
        }
		
		/// <summary>
		/// Each pickable within 10 that matches is sent to pathfinding, as long as the NPC
		/// inventory has a slot that can take it. A match is an exact value from the list, or any
		/// throwable when canUseThrowables is set. Each match sets the destination again, so the
		/// last match enumerated wins.
		/// </summary>
		public void FindDrops(ComponentPathfinding pathfinding) {
			List<int> iDList = new List<int>();
			string[] array4 = this.findDrops.Split(new char[] { ';' });
			for (int i = 0; i < array4.Length; i++) {
				if (int.Parse(array4[i], CultureInfo.InvariantCulture) > 0) {
					iDList.Add(int.Parse(array4[i], CultureInfo.InvariantCulture));
				}
			}
			foreach(Pickable pickable in this.m_subsystemPickables.Pickables) {
				if (Vector3.Distance(this.m_componentBody.Position, pickable.Position) <= 10f) {
					foreach(int id in iDList) {
						// This test sits inside the loop over listed ids. If findDrops holds no
						// positive id, the list is empty and even throwables are never sought.
						if (pickable.Value == id || (BlocksManager.Blocks[Terrain.ExtractContents(pickable.Value)].Behaviors.Contains("ThrowableBlockBehavior") && this.canUseThrowables)) {
							if (ComponentInventoryBase.FindAcquireSlotForItem(this.m_componentNPCInventory, pickable.Value) >= 0) {
								pathfinding.SetDestination(new Vector3?(pickable.Position), m_componentBody.Entity.FindComponent<ComponentLocomotion>().WalkSpeed, 5f, 0, true, false, true, null);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Scans a 13 by 13 by 13 cube of cells around the body, comparing full cell values, data
		/// included, with the listed ids. A 168 block is matched by contents alone. Every hit
		/// resets the pathfinding destination, so the last hit in x, then y, then z order wins. For
		/// example, a body at (10.3, 64.7, 5.2) scans X and Z from 4 to 16 and Y from 58 to 70.
		/// </summary>
		public void FindBlocks(ComponentPathfinding pathfinding) {
            List<int> iDList = new List<int>();
            string[] array4 = this.findBlocks.Split(new char[] { ';' });
            for (int i = 0; i < array4.Length; i++) {
                if (int.Parse(array4[i], CultureInfo.InvariantCulture) > 0) {
                    iDList.Add(int.Parse(array4[i], CultureInfo.InvariantCulture));
                }
            }
			
            // Outside the player camp soil is always sought. A player-camp NPC seeks it only while
            // carrying one of the three id-173 values with data 4, 5 or 6 that Sow can plant.
            bool seekSoil = camp != "Player" ||
                  m_componentNPCInventory.SearchValueCount(Terrain.MakeBlockValue(173, 0, 4)) > 0 ||
                  m_componentNPCInventory.SearchValueCount(Terrain.MakeBlockValue(173, 0, 5)) > 0 ||
                  m_componentNPCInventory.SearchValueCount(Terrain.MakeBlockValue(173, 0, 6)) > 0;
            for (int x = -6; x <= 6; x++) {
                for (int y = -6; y <= 6; y++) {
                    for (int z = -6; z <= 6; z++) {
                        int cellX = Terrain.ToCell(this.m_componentBody.Position.X) + x;
                        int cellY = (int) this.m_componentBody.Position.Y + y;
                        int cellZ = Terrain.ToCell(this.m_componentBody.Position.Z) + z;
                        int cellValue = m_subsystemTerrain.Terrain.GetCellValue(cellX, cellY, cellZ);
                        int aboveValue =
                            this.m_subsystemTerrain.Terrain.GetCellValue(cellX, cellY + 1,
                                cellZ); //So the NPC won't pick an item already on top (i.e. a straw bed)
                        bool skipSoil = Terrain.ExtractContents(aboveValue) != 0 || !seekSoil;
                        // ryeOnSoil and cottonOnSoil are true for cells of those exact values that
                        // rest on a 168 block. Such cells are then never matched by value. The
                        // value 260270 is excluded only when 261294 is in the list.
                        bool ryeOnSoil = ((cellValue == 261294 || cellValue == 260270) && iDList.Contains(261294) &&
                                 (Terrain.ExtractContents(
                                     this.m_subsystemTerrain.Terrain.GetCellValue(cellX, cellY - 1, cellZ)) == 168));
                        bool cottonOnSoil = cellValue == 179404 && iDList.Contains(179404) &&
                                     (Terrain.ExtractContents(
                                         this.m_subsystemTerrain.Terrain.GetCellValue(cellX, cellY - 1, cellZ)) == 168);
						
                        for (int i2 = 0; i2 < iDList.Count; i2++) {
                            if ((cellValue == iDList[i2] && cellValue != 168 && !ryeOnSoil && !cottonOnSoil) ||
                                (iDList.Contains(168) && Terrain.ExtractContents(cellValue) == 168 && !skipSoil)) {
                                pathfinding.SetDestination(new Vector3(cellX + 0.5f, cellY, cellZ + 0.5f),
                                    m_componentBody.Entity.FindComponent<ComponentLocomotion>().WalkSpeed, 5f, 0,
                                    true, false, true, null);
                            }
                        }
                    }
                }
            }
        }		
		
		/// <summary>
		/// Checks the four cells in the work column from y0-1 to y0+2 against the listed ids by
		/// exact value. Every match is destroyed and plays an impact sound, so one call can clear
		/// several stacked cells.
		/// </summary>
		public void DigBlocks() {
			List<int> iDList = new List<int>();
			string[] array4 = this.digBlocks.Split(new char[] { ';' });
			for (int i = 0; i < array4.Length; i++) {
				if (int.Parse(array4[i], CultureInfo.InvariantCulture) > 0) {
					iDList.Add(int.Parse(array4[i], CultureInfo.InvariantCulture));
				}
			}
			for(int dy = -1; dy < 3; dy++) {
				int cellValue = m_subsystemTerrain.Terrain.GetCellValue(x0, y0+dy, z0);
				foreach(int listed in iDList) {
					if(cellValue == listed) {
						// Listed cells are destroyed with their drops, which the NPC can then
						// collect.
						m_subsystemTerrain.DestroyCell(1, x0, y0+dy, z0, 0, false, false);
						m_subsystemSoundMaterials.PlayImpactSound(cellValue, new Vector3(x0, y0+dy, z0), 2);
					}
				}
			}
		}
		
		/// <summary>
		/// A slot index of -2 means none was found. Sowing needs the work cell to hold contents 168
		/// with an empty cell above it, and puts the crop id in that empty cell. Fertilising sets
		/// nitrogen on a 168 cell whose data is 0 or 1, and only a player-camp NPC with ash can do
		/// it, because ashFound is set only in that branch.
		/// </summary>
		public void Sow(int aboveValue, int cellValue, int aboveContents, int cellContents) {
			int seedSlot = -2;
			int ashSlot = -2;
			int cropToSow = 0;
			int ashFound = 0;
			if(this.camp == "Player") {
				int j = 0;
				// Slot order decides the crop. The first slot holding id 173 with data 4 or 5
				// gives crop 174, and with data 6 gives crop 204.
				while(j < m_componentNPCInventory.SlotsCount) {
					int seed = m_componentNPCInventory.GetSlotValue(j);
					if(seed == Terrain.MakeBlockValue(173, 0, 5)) {
						seedSlot = j;
						cropToSow = 174;
						break;
					} else if (seed == Terrain.MakeBlockValue(173, 0, 4)) {
						seedSlot = j;
						cropToSow = 174;
						break;
					} else if(seed == Terrain.MakeBlockValue(173, 0, 6)) {
						seedSlot = j;
						cropToSow = 204;
						break;
					}
					j++;
				}
				for(int k = 0; k < m_componentNPCInventory.SlotsCount; k++) {
					int slotValue = m_componentNPCInventory.GetSlotValue(k);
					// Only the exact value of id 998 with data 4 counts as ash for fertilising.
					if(slotValue == Terrain.MakeBlockValue(998, 0, 4)) {
						ashSlot = k;
						ashFound = -1;
						break;
					}
				}
			}
			if(this.camp != "Player") {
				// A non-player NPC picks one of the two crops at random and uses no seed.
				cropToSow = (this.m_random.Int(1,2) == 1)? 174: 204;
				seedSlot = -1;
			}
			// Sowing needs an empty cell above a 168 block. seedSlot > -2 means either a seed slot was
			// found or the NPC is outside the player camp, where seedSlot is -1 and no item is used
			// up.
			if(aboveContents == 0 && cellContents == 168) {
				if (seedSlot > -2 && cropToSow > 0) {
					m_subsystemTerrain.ChangeCell(x0, y0+1, z0, cropToSow, true);
					m_subsystemParticles.AddParticleSystem(BlocksManager.Blocks[168].CreateDebrisParticleSystem(m_subsystemTerrain, m_componentBody.Position, aboveValue, 0.5f));
					m_subsystemAudio.PlayRandomSound("Audio/Impacts/Dirt", 0.5f, 0f, m_componentBody.Position, 3, true);
					// Only a real slot index, 0 or more, loses a seed; the non-player -1 skips
					// this step.
					if (seedSlot > -1) {
						m_componentNPCInventory.m_slots[seedSlot].Count -= 1;
					}
				}
			}
			if(cellContents == 168) {
				if((Terrain.ExtractData(cellValue) == 0) || (Terrain.ExtractData(cellValue) == 1)) {
					if(ashSlot > -1 && ashFound == -1) {
						// Keeps the soil's other data bits and sets its nitrogen to 1 through
						// SoilBlock.SetNitrogen.
						int soilValue = Terrain.MakeBlockValue(168, 0, SoilBlock.SetNitrogen(Terrain.ExtractData(cellValue), 1));
						m_subsystemTerrain.ChangeCell(x0, y0, z0, soilValue, true);
						m_subsystemAudio.PlayRandomSound("Audio/Impacts/Dirt", 0.5f, 0f, m_componentBody.Position, 3, true);
						m_subsystemParticles.AddParticleSystem(BlocksManager.Blocks[998].CreateDebrisParticleSystem(m_subsystemTerrain, m_componentBody.Position, 998, 0.5f));
						m_componentNPCInventory.m_slots[ashSlot].Count -= 1;
					}
				}
			}
		}

		/// <summary>
		/// Works only when the work cell is empty and the hand holds one of ids 169, 171, 172 or
		/// 219. The cell below is then turned into a plain 168 block if its contents are 2 or 8.
		/// </summary>
		public void Hoe(int cellContents) {
			int heldContents = Terrain.ExtractContents(m_componentInventory.m_slots[0].Value);
			if(cellContents == 0 && (heldContents == 169 || heldContents == 171 || heldContents == 172 || heldContents == 219)) {
				int belowValue = m_subsystemTerrain.Terrain.GetCellValue(x0, y0-1, z0);
				int belowContents = Terrain.ExtractContents(belowValue);
				if(belowContents == 2 || belowContents == 8) {
					m_subsystemParticles.AddParticleSystem(BlocksManager.Blocks[2].CreateDebrisParticleSystem(m_subsystemTerrain, m_componentBody.Position, belowValue, 0.5f));
					m_subsystemTerrain.ChangeCell(x0, y0-1, z0, 168, true);
				}
			}
		}
		
		/// <summary>
		/// Only templates named Farmer or Hunter drop a sack: one id-998 pickable with data 6 or 7
		/// at the body position. dropped is set in every case, so other templates also end their
		/// check after one try.
		/// </summary>
		public void DropSack() {
			int sack = -1;
			switch(base.Entity.ValuesDictionary.DatabaseObject.Name) {
				case "Farmer":
					sack = Terrain.MakeBlockValue(998, 0, 6);
					break;
				case "Hunter":
					sack = Terrain.MakeBlockValue(998, 0, 7);
					break;
			}
			if(sack > 0) {
				m_subsystemPickables.AddPickable(sack, 1, m_componentBody.Position, null, null);
			}
			this.dropped = true;
		}
		
		/// <summary>
		/// About every 0.55 s of game time SowMode steps from 1 to 9 and then wraps to 1, and any
		/// value outside that range resets to 1. Mode m maps to the offset ((m-1)/3 - 1, (m-1)%3 -
		/// 1). For example, mode 4 gives (0, -1), and a full sweep of the nine cells takes about
		/// 4.95 s.
		/// </summary>
		public void UpdateCoord() {
			if (this.m_subsystemTime.PeriodicGameTimeEvent(0.55, 0.0)) {
				this.SowMode = ((this.SowMode < 9 && this.SowMode >= 1)? (this.SowMode + 1): 1);
			}
			Point2 coord2 = new Point2(0, 0);
			switch(this.SowMode) {
				case 1:
					coord2 = new Point2(-1, -1);
					break;
				case 2:
					coord2 = new Point2(-1, 0);
					break;
				case 3:
					coord2 = new Point2(-1, 1);
					break;
				case 4:
					coord2 = new Point2(0, -1);
					break;
				case 5:
					coord2 = new Point2(0, 0);
					break;
				case 6:
					coord2 = new Point2(0, 1);
					break;
				case 7:
					coord2 = new Point2(1, -1);
					break;
				case 8:
					coord2 = new Point2(1, 0);
					break;
				case 9:
					coord2 = new Point2(1, 1);
					break;
				default:
					coord2 = new Point2(0, 0);
					break;
			}
			// The offset is added to the body's cell on X and Z. y0 stays at the integer part of
			// the body height, so every mode works on the same layer.
			this.x0 = Terrain.ToCell(this.m_componentBody.Position.X) + coord2.X;
			this.y0 = (int)this.m_componentBody.Position.Y;
			this.z0 = Terrain.ToCell(this.m_componentBody.Position.Z) + coord2.Y;
		}
	}
}
