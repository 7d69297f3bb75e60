/*
 * Per-frame control for a player riding a mount. While mounted the player is invulnerable and
 * cannot dig, and with an empty hand the aim input sets the firing direction of a mounted schooner
 * or cannon. Clicking the inventory button while riding opens a panel, which OpenEntity picks from
 * the components on the mount's entity. Mount is derived on each access from the body's
 * ParentBody, so mounting and dismounting need no stored state.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentVehicleControl : Component, IUpdateable
	{
		private Random m_random = new Random();

		private SubsystemTime m_subsystemTime;

		private SubsystemAudio m_subsystemAudio;

		private SubsystemGameInfo m_subsystemGameInfo;

		private SubsystemTerrain m_subsystemTerrain;

		private SubsystemStrawBlockBehavior m_subsystemStrawBlockBehavior;

		public ComponentPlayer ComponentPlayer;

		public ComponentInput ComponentInput
		{
			get;
			private set;
		}

		public UpdateOrder UpdateOrder
		{
			get
			{
				return UpdateOrder.Default;
			}
		}

		public double m_lastAimTime;

		public int open;

		public bool prere;

		public ComponentMiner ComponentMiner;
		/// <summary>
		/// Resolved with FindComponent on every access, and Update reads it several times per
		/// frame.
		/// </summary>
		public ComponentMount Mount
		{
			get
			{
				if (this.ComponentMiner.ComponentCreature.ComponentBody.ParentBody != null)
				{
					return this.ComponentMiner.ComponentCreature.ComponentBody.ParentBody.Entity.FindComponent<ComponentMount>();
				}
				return null;
			}
		}

		public void Update(float dt)
		{
			PlayerInput playerInput = this.ComponentInput.PlayerInput;
			if (Mount != null)
			{
				this.ComponentPlayer.ComponentMiner.ComponentCreature.ComponentHealth.IsInvulnerable = true;
				this.ComponentPlayer.m_isDigBlocked = true;
			}
			// On dismount, vulnerability is restored only outside Creative mode, so a Creative
			// player's invulnerability is untouched.
			if (Mount == null && m_subsystemGameInfo.WorldSettings.GameMode != GameMode.Creative)
			{
				this.ComponentPlayer.ComponentMiner.ComponentCreature.ComponentHealth.IsInvulnerable = false;
			}
			Engine.Vector3 viewPosition = this.ComponentPlayer.GameWidget.ActiveCamera.ViewPosition;
			if (Mount != null && this.ComponentMiner.ActiveBlockValue == 0)
			{
				ComponentSchooner componentSchooner = Mount.Entity.FindComponent<ComponentSchooner>();
				ComponentCannon componentCannon = Mount.Entity.FindComponent<ComponentCannon>();
				if (playerInput.Aim.HasValue && (componentSchooner != null || componentCannon != null))
				{
					Ray3 aim = playerInput.Aim.Value;
					// Turns the screen-space aim into a unit world direction from the camera's
					// view position. The same vector feeds both component types.
					Engine.Vector3 direction = Engine.Vector3.Normalize(this.ComponentPlayer.GameWidget.ActiveCamera.ScreenToWorld(aim.Direction, Matrix.Identity) - viewPosition);
					this.ComponentPlayer.ComponentAimingSights.ShowAimingSights(aim.Position, aim.Direction);
					Engine.Vector3 left = -Mount.ComponentBody.Matrix.Right;
					Engine.Vector3 right = Mount.ComponentBody.Matrix.Right;
					if (componentSchooner != null)
					{
						componentSchooner.isAiming = true;
						componentSchooner.vect = direction;
						// A dot product of at least 0.5 means the aim is within 60° of that side.
						// Since left is minus right, at most one test passes, and aiming forward
						// or back keeps the previous cannonType.
						if (Engine.Vector3.Dot(left, direction) >= 0.5f)
						{
							componentSchooner.cannonType = 1;
						}
						if (Engine.Vector3.Dot(right, direction) >= 0.5f)
						{
							componentSchooner.cannonType = 2;
						}
					}
					if (componentCannon != null)
					{
						componentCannon.isAiming = true;
						componentCannon.vect = direction;
						componentCannon.cannonType = 0;
					}
					// Returning here skips the inventory-button handling on any frame in which
					// aiming happened.
					m_lastAimTime = m_subsystemTime.GameTime;
					return;
				}
				else if (!playerInput.Aim.HasValue)
				{
					// Releasing aim clears isAiming on whichever components exist. If there is aim
					// but neither component, control falls through to the inventory button.
					if (componentSchooner != null)
					{
						componentSchooner.isAiming = false;
					}
					if (componentCannon != null)
					{
						componentCannon.isAiming = false;
					}
				}
			}
			ComponentRider componentRider = this.ComponentMiner.ComponentPlayer.ComponentRider;
			if (!this.ComponentMiner.ComponentPlayer.ComponentGui.m_inventoryButtonWidget.IsClicked || componentRider.Mount == null)
			{
				return;
			}
			// open alternates with each click while riding. A panel is assigned on clicks that
			// find it 0, and the next click only sets it back to 0. A null from OpenEntity clears
			// the modal panel.
			if (open == 0)
			{
				Widget modalPanelWidget = OpenEntity(this.ComponentMiner.ComponentPlayer, componentRider.Mount.Entity);
				this.ComponentMiner.ComponentPlayer.ComponentGui.ModalPanelWidget = modalPanelWidget;
				open = 1;
			}
			else
			{
				open = 0;
			}
		}

		/// <summary>
		/// Returns the first panel that matches, checked in this order: 1) an intelligent entity
		/// with an NPC inventory gets the NPC inventory panel if its camp is "Player", or the hire
		/// panel if "Native"; other camps fall through. 2) A chest with a schooner but no cannon.
		/// 3) A chest with a cannon. 4) A merchant. Otherwise it returns null.
		/// </summary>
		public Widget OpenEntity(ComponentPlayer player, Entity entity)
		{
			IInventory inventory = player.ComponentMiner.Inventory;
			ComponentMiner componentMiner = entity.FindComponent<ComponentMiner>();
			ComponentChest componentChest = entity.FindComponent<ComponentChest>();
			ComponentIntelligent componentIntelligent = entity.FindComponent<ComponentIntelligent>();
			ComponentSchooner componentSchooner = entity.FindComponent<ComponentSchooner>();
			ComponentCannon componentCannon = entity.FindComponent<ComponentCannon>();
			ComponentMerchant componentMerchant = entity.FindComponent<ComponentMerchant>();
			if (componentIntelligent != null)
			{
				string displayName = entity.FindComponent<ComponentCreature>().DisplayName;
				bool isCreative = base.Project.FindSubsystem<SubsystemGameInfo>().WorldSettings.GameMode == GameMode.Creative;
				if (entity.FindComponent<ComponentNPCInventory>() != null)
				{
					if (componentIntelligent.camp == "Player")
					{
						return new NPCInventoryWidget(player, componentMiner, displayName, m_subsystemStrawBlockBehavior);
					}
					if (componentIntelligent.camp == "Native")
					{
						return new EmployWidget(player, componentIntelligent, displayName, isCreative);
					}
				}
			}
			if (componentChest != null && componentSchooner != null && componentCannon == null)
			{
				// Cabin panels pair the player's own inventory with the mount's chest.
				return new CabinWidget(inventory, componentChest, "船舱-纵帆船", "Widgets/CabinInventoryWidget");
			}
			if (componentChest != null && componentCannon != null)
			{
				return new CabinWidget(inventory, componentChest, "轻型铜管炮", "Widgets/CannonInventoryWidget");
			}
			if (componentMerchant != null)
			{
				return new MerchantWidget(player, componentMiner);
			}
			return null;
		}

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			prere = true;
			this.ComponentPlayer = base.Entity.FindComponent<ComponentPlayer>(true);
			m_subsystemTime = base.Project.FindSubsystem<SubsystemTime>(true);
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(true);
			m_subsystemGameInfo = base.Project.FindSubsystem<SubsystemGameInfo>(true);
			m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(true);
			m_subsystemStrawBlockBehavior = base.Project.FindSubsystem<SubsystemStrawBlockBehavior>(true);
			this.ComponentInput = base.Entity.FindComponent<ComponentInput>(true);
			this.ComponentMiner = base.Entity.FindComponent<ComponentMiner>(true);
		}
	}
}
