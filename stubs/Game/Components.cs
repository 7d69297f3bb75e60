// Stands in for the host game's creature, player and vehicle components: plain physics, health,
// riding, pathfinding and the player's mining, interaction, input and screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Graphics;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public abstract class ComponentBehavior : Component
	{
		public abstract float ImportanceLevel { get; }
	}

	public class ComponentFrame : Component
	{
		public Vector3 Position;

		public Quaternion Rotation = Quaternion.Identity;

		public Matrix Matrix => Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Position);

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			Position = valuesDictionary.GetValue("Position", Vector3.Zero);
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			valuesDictionary.SetValue("Position", Position);
		}
	}

	/// <summary>
	/// Falls, floats by its density in water, stands on solid cells at their height and is stopped
	/// by walls. A ridden body sits on top of its parent.
	/// </summary>
	public class ComponentBody : ComponentFrame, IUpdateable
	{
		private SubsystemTerrain m_subsystemTerrain;

		public SubsystemParticles m_subsystemParticles;

		public Vector3 Velocity;
		public Vector3 BoxSize;
		public float Mass;
		public float Density;
		public float ImmersionFactor;
		public int? StandingOnValue;
		public ComponentBody StandingOnBody;
		public bool IsSneaking;
		public ComponentBody ParentBody;

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			m_subsystemTerrain = Project.FindSubsystem<SubsystemTerrain>(true);
			m_subsystemParticles = Project.FindSubsystem<SubsystemParticles>(true);
			BoxSize = valuesDictionary.GetValue<Vector3>("BoxSize");
			Mass = valuesDictionary.GetValue<float>("Mass");
			Density = valuesDictionary.GetValue<float>("Density");
		}

		public void ApplyImpulse(Vector3 impulse)
		{
			Velocity += impulse / Mass;
		}

		public bool Contains(Vector3 p) => MathF.Abs(p.X - Position.X) <= BoxSize.X / 2f && MathF.Abs(p.Z - Position.Z) <= BoxSize.Z / 2f && p.Y >= Position.Y && p.Y <= Position.Y + BoxSize.Y;

		private int CellValueAt(Vector3 p) => m_subsystemTerrain.Terrain.GetCellValue(Terrain.ToCell(p.X), Terrain.ToCell(p.Y), Terrain.ToCell(p.Z));

		private bool IsSolidAt(Vector3 p) => BlocksManager.Blocks[Terrain.ExtractContents(CellValueAt(p))].IsCollidable;

		/// <summary>
		/// Much simpler than the host game's body physics: it tests single points against cells
		/// rather than the whole box, and has no collision with ceilings or with other bodies.
		/// </summary>
		public void Update(float dt)
		{
			if (ParentBody != null)
			{
				Position = ParentBody.Position + new Vector3(0f, ParentBody.BoxSize.Y, 0f);
				Velocity = ParentBody.Velocity;
				return;
			}
			int wet = 0;
			for (int i = 0; i < 10; i++)
			{
				wet += Terrain.ExtractContents(CellValueAt(Position + new Vector3(0f, BoxSize.Y * (i + 0.5f) / 10f, 0f))) == WaterBlock.Index ? 1 : 0;
			}
			ImmersionFactor = wet / 10f;
			Vector3 velocity = Velocity + new Vector3(0f, -10f * dt, 0f);
			if (ImmersionFactor > 0f)
			{
				velocity.Y += 10f * dt * ImmersionFactor / Density;
				velocity *= MathF.Max(0f, 1f - 2f * dt);
			}
			Vector3 position = Position + velocity * dt;
			if (IsSolidAt(new Vector3(position.X, Position.Y + 0.1f, position.Z)))
			{
				position.X = Position.X;
				position.Z = Position.Z;
				velocity.X = velocity.Z = 0f;
			}
			StandingOnValue = null;
			for (int y = Terrain.ToCell(Position.Y - 0.01f); velocity.Y <= 0f && y >= Terrain.ToCell(position.Y); y--)
			{
				Vector3 cell = new Vector3(position.X, y, position.Z);
				if (IsSolidAt(cell))
				{
					StandingOnValue = CellValueAt(cell);
					position.Y = y + BlocksManager.Blocks[Terrain.ExtractContents(StandingOnValue.Value)].Height;
					velocity.Y = 0f;
					float friction = MathF.Max(0f, 1f - 10f * dt);
					velocity.X *= friction;
					velocity.Z *= friction;
				}
			}
			Position = position;
			Velocity = velocity;
		}
	}

	/// <summary>
	/// Health runs from 1 down to 0; HealthChange is the change over the last step.
	/// </summary>
	public class ComponentHealth : Component, IUpdateable
	{
		private SubsystemGameInfo m_subsystemGameInfo;

		private float m_lastHealth;

		public float Health;
		public float HealthChange;
		public double? DeathTime;
		public float CorpseDuration;
		public float AttackResilience;
		public bool IsInvulnerable;

		public UpdateOrder UpdateOrder => UpdateOrder.Early;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			m_subsystemGameInfo = Project.FindSubsystem<SubsystemGameInfo>(true);
			Health = m_lastHealth = valuesDictionary.GetValue<float>("Health");
			CorpseDuration = valuesDictionary.GetValue<float>("CorpseDuration");
			AttackResilience = valuesDictionary.GetValue<float>("AttackResilience");
		}

		public void Injure(float amount, ComponentCreature attacker, bool ignoreInvulnerability)
		{
			if (amount > 0f && (!IsInvulnerable || ignoreInvulnerability) && Health > 0f)
			{
				Health = MathF.Max(Health - amount, 0f);
				if (Health <= 0f)
				{
					DeathTime = m_subsystemGameInfo.TotalElapsedGameTime;
				}
			}
		}

		public void Update(float dt)
		{
			HealthChange = Health - m_lastHealth;
			m_lastHealth = Health;
		}
	}

	/// <summary>
	/// A vehicle's hitpoints, from 1 down to 0; HitpointsChange is the change over the last step.
	/// </summary>
	public class ComponentDamage : Component, IUpdateable
	{
		private float m_lastHitpoints;

		public float Hitpoints;
		public float HitpointsChange;

		public UpdateOrder UpdateOrder => UpdateOrder.Early;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			Hitpoints = m_lastHitpoints = valuesDictionary.GetValue<float>("Hitpoints");
		}

		public void Damage(float amount)
		{
			Hitpoints = MathF.Max(Hitpoints - amount, 0f);
		}

		public void Update(float dt)
		{
			HitpointsChange = Hitpoints - m_lastHitpoints;
			m_lastHitpoints = Hitpoints;
		}
	}

	public class ComponentCreature : Component
	{
		public ComponentBody ComponentBody;
		public ComponentHealth ComponentHealth;
		public ComponentCreatureModel ComponentCreatureModel;
		public ComponentCreatureSounds ComponentCreatureSounds;
		public ComponentPlayer ComponentPlayer;
		public string DisplayName;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			ComponentBody = Entity.FindComponent<ComponentBody>(true);
			ComponentHealth = Entity.FindComponent<ComponentHealth>(true);
			ComponentCreatureModel = Entity.FindComponent<ComponentCreatureModel>(true);
			ComponentCreatureSounds = Entity.FindComponent<ComponentCreatureSounds>();
			ComponentPlayer = Entity.FindComponent<ComponentPlayer>();
			DisplayName = valuesDictionary.GetValue<string>("DisplayName");
		}
	}

	/// <summary>
	/// Each step the bones go back to the model's own transforms, as an animation would set them.
	/// </summary>
	public class ComponentModel : Component, IUpdateable
	{
		public Model m_model;

		private Matrix?[] m_boneTransforms = new Matrix?[0];

		public UpdateOrder UpdateOrder => UpdateOrder.Early;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			string modelName = valuesDictionary.GetValue<string>("ModelName", null);
			if (modelName != null)
			{
				m_model = ContentManager.Get<Model>(modelName);
				m_boneTransforms = new Matrix?[m_model.Bones.Count];
			}
		}

		public Matrix? GetBoneTransform(int boneIndex) => m_boneTransforms[boneIndex];

		public void SetBoneTransform(int boneIndex, Matrix? transformation)
		{
			m_boneTransforms[boneIndex] = transformation;
		}

		public void Update(float dt)
		{
			for (int i = 0; i < m_boneTransforms.Length; i++)
			{
				m_boneTransforms[i] = m_model.Bones[i].Transform;
			}
		}
	}

	public class ComponentCreatureModel : ComponentModel
	{
		private ComponentBody m_componentBody;

		public float AimHandAngleOrder;
		public Vector3 InHandItemOffsetOrder;
		public Vector3 InHandItemRotationOrder;
		public Texture2D TextureOverride;

		public Vector3 EyePosition => m_componentBody.Position + new Vector3(0f, 0.9f * m_componentBody.BoxSize.Y, 0f);

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			m_componentBody = Entity.FindComponent<ComponentBody>(true);
		}
	}

	public class ComponentCreatureSounds : Component
	{
		private SubsystemAudio m_subsystemAudio;

		private ComponentBody m_componentBody;

		private string m_idleSound;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			m_subsystemAudio = Project.FindSubsystem<SubsystemAudio>(true);
			m_componentBody = Entity.FindComponent<ComponentBody>(true);
			m_idleSound = valuesDictionary.GetValue<string>("IdleSound");
		}

		/// <summary>
		/// skipIfRecentlyPlayed is ignored, so every call plays the idle sound, whereas the host
		/// game's version skips it when it played only a short time before.
		/// </summary>
		public void PlayIdleSound(bool skipIfRecentlyPlayed)
		{
			m_subsystemAudio.PlaySound(m_idleSound, 1f, 0f, m_componentBody.Position, 8f, false);
		}
	}

	public class ComponentLocomotion : Component
	{
		public float WalkSpeed;
		public float JumpOrder;
		public Vector2 LookOrder;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			WalkSpeed = valuesDictionary.GetValue<float>("WalkSpeed");
		}
	}

	/// <summary>
	/// Walks the body straight toward its destination until within half a cell of it.
	/// </summary>
	public class ComponentPathfinding : Component, IUpdateable
	{
		private ComponentBody m_componentBody;

		public Vector3? Destination;
		public float Speed;

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			m_componentBody = Entity.FindComponent<ComponentBody>(true);
		}

		/// <summary>
		/// Only the destination and speed are kept, and the other arguments are ignored. The body
		/// walks in a straight line and stops within a fixed half cell. The host game plans a path
		/// around obstacles and stops within the given range.
		/// </summary>
		public void SetDestination(Vector3? destination, float speed, float range, int maxPathfindingPositions, bool useRandomMovements, bool ignoreHeightDifference, bool raycastDestination, ComponentBody doNotAvoidBody)
		{
			Destination = destination;
			Speed = speed;
		}

		public void Stop()
		{
			Destination = null;
		}

		public void Update(float dt)
		{
			if (!Destination.HasValue)
			{
				return;
			}
			Vector3 delta = Destination.Value - m_componentBody.Position;
			delta.Y = 0f;
			if (delta.Length() < 0.5f)
			{
				Destination = null;
				return;
			}
			Vector3 velocity = Vector3.Normalize(delta) * Speed;
			m_componentBody.Velocity = new Vector3(velocity.X, m_componentBody.Velocity.Y, velocity.Z);
		}
	}

	public class ComponentChaseBehavior : ComponentBehavior
	{
		public ComponentCreature m_target;

		public override float ImportanceLevel => m_target != null ? 200f : 0f;

		/// <summary>
		/// maxRange, maxChaseTime and isPersistent are ignored, so the target is only stored and is
		/// never given up. The host game's chase behavior drops a target by these limits.
		/// </summary>
		public void Attack(ComponentCreature componentCreature, float maxRange, float maxChaseTime, bool isPersistent)
		{
			m_target = componentCreature;
		}
	}

	public class ComponentHerdBehavior : ComponentBehavior
	{
		public string HerdName;

		public override float ImportanceLevel => 0f;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			HerdName = valuesDictionary.GetValue<string>("HerdName");
		}
	}

	public class ComponentSummonBehavior : ComponentBehavior
	{
		public bool m_isEnabled;

		public override float ImportanceLevel => 0f;
	}

	public class ComponentSpawn : Component
	{
		public bool AutoDespawn;
		public float SpawnDuration;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			AutoDespawn = valuesDictionary.GetValue<bool>("AutoDespawn");
			SpawnDuration = valuesDictionary.GetValue<float>("SpawnDuration");
		}
	}

	public class ComponentBlockEntity : Component
	{
		public Point3 Coordinates;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			Coordinates = valuesDictionary.GetValue<Point3>("Coordinates");
		}

		public override void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
			valuesDictionary.SetValue("Coordinates", Coordinates);
		}
	}

	public class ComponentMount : Component
	{
		public ComponentRider Rider;
		public ComponentBody ComponentBody;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			ComponentBody = Entity.FindComponent<ComponentBody>(true);
		}
	}

	/// <summary>
	/// Mounting and dismounting take effect at once.
	/// </summary>
	public class ComponentRider : Component
	{
		private ComponentBody m_componentBody;

		public ComponentMount Mount;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			m_componentBody = Entity.FindComponent<ComponentBody>(true);
		}

		public void StartMounting(ComponentMount componentMount)
		{
			Mount = componentMount;
			componentMount.Rider = this;
			m_componentBody.ParentBody = componentMount.ComponentBody;
		}

		public void StartDismounting()
		{
			if (Mount != null)
			{
				Mount.Rider = null;
				Mount = null;
				m_componentBody.ParentBody = null;
			}
		}
	}

	/// <summary>
	/// Has an UpdateOrder but no Update. Nothing here turns the MoveOrder and TurnOrder that
	/// ComponentPlayer sets into movement, whereas the host game's boat drives its body from them.
	/// </summary>
	public class ComponentBoat : Component
	{
		public ComponentBody m_componentBody;
		public ComponentDamage m_componentDamage;
		public ComponentMount m_componentMount;
		public SubsystemAudio m_subsystemAudio;
		public SubsystemTime m_subsystemTime;
		public float m_turnSpeed;
		public float MoveOrder;
		public float TurnOrder;

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			m_componentBody = Entity.FindComponent<ComponentBody>(true);
			m_componentDamage = Entity.FindComponent<ComponentDamage>(true);
			m_componentMount = Entity.FindComponent<ComponentMount>(true);
			m_subsystemAudio = Project.FindSubsystem<SubsystemAudio>(true);
			m_subsystemTime = Project.FindSubsystem<SubsystemTime>(true);
		}
	}

	public struct PlayerInput
	{
		public Vector3 Move;
		public Vector2 Look;
		public bool Jump;
		public Ray3? Aim;
	}

	public class ComponentInput : Component
	{
		public PlayerInput PlayerInput;
	}

	public class ComponentAimingSights : Component
	{
		public bool IsSightsVisible;
		public Vector3 SightsDirection;

		/// <summary>
		/// position is ignored and only the visibility and direction are recorded; the host game
		/// draws the sights from that position.
		/// </summary>
		public void ShowAimingSights(Vector3 position, Vector3 direction)
		{
			IsSightsVisible = true;
			SightsDirection = direction;
		}
	}

	public class ComponentFirstPersonModel : Component
	{
		public Vector3 ItemOffsetOrder;
		public Vector3 ItemRotationOrder;
	}

	/// <summary>
	/// The player's screen: one modal widget under a panel, the inventory button, and the small
	/// messages shown.
	/// </summary>
	public class ComponentGui : Component
	{
		public ContainerWidget m_modalPanelContainerWidget = new CanvasWidget();

		public ButtonWidget m_inventoryButtonWidget = new ButtonWidget();

		public List<string> Messages = new List<string>();

		public Widget ModalPanelWidget
		{
			get => m_modalPanelContainerWidget.Children.FirstOrDefault();
			set
			{
				m_modalPanelContainerWidget.Children.Clear();
				if (value != null)
				{
					m_modalPanelContainerWidget.Children.Add(value);
				}
			}
		}

		/// <summary>
		/// Only the text is recorded. Color, blinking, the sound and the style flags are ignored,
		/// whereas the host game shows the message on screen with them.
		/// </summary>
		public void DisplaySmallMessage(string text, Color color, bool blinking = false, bool playNotificationSound = false, bool bold = false, bool flipUnderline = false)
		{
			Messages.Add(text);
		}
	}

	/// <summary>
	/// Keeps the camera at the eyes, looking where the body faces, and passes the input's orders
	/// to a ridden boat.
	/// </summary>
	public class ComponentPlayer : Component, IUpdateable
	{
		public ComponentMiner ComponentMiner;
		public ComponentGui ComponentGui;
		public ComponentInput ComponentInput;
		public ComponentAimingSights ComponentAimingSights;
		public ComponentRider ComponentRider;
		public GameWidget GameWidget = new GameWidget();
		public bool m_isDigBlocked;

		public UpdateOrder UpdateOrder => UpdateOrder.Early;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			ComponentMiner = Entity.FindComponent<ComponentMiner>(true);
			ComponentGui = Entity.FindComponent<ComponentGui>(true);
			ComponentInput = Entity.FindComponent<ComponentInput>(true);
			ComponentAimingSights = Entity.FindComponent<ComponentAimingSights>(true);
			ComponentRider = Entity.FindComponent<ComponentRider>(true);
		}

		public void Update(float dt)
		{
			ComponentCreature creature = ComponentMiner.ComponentCreature;
			GameWidget.ActiveCamera.ViewPosition = creature.ComponentCreatureModel.EyePosition;
			GameWidget.ActiveCamera.ViewDirection = creature.ComponentBody.Matrix.Forward;
			ComponentBoat boat = ComponentRider.Mount?.Entity.FindComponent<ComponentBoat>();
			if (boat != null)
			{
				boat.MoveOrder = ComponentInput.PlayerInput.Move.Z;
				boat.TurnOrder = ComponentInput.PlayerInput.Move.X;
			}
		}
	}

	/// <summary>
	/// Reaches 5 cells. Interact, Use and Aim are the host's part: they pass the player's action
	/// to the behaviors of the cell or of the active item until one takes it.
	/// </summary>
	public class ComponentMiner : Component
	{
		public ComponentCreature ComponentCreature;
		public ComponentPlayer ComponentPlayer;
		public float AttackPower;

		public IInventory Inventory => Entity.FindComponent<ComponentInventory>();

		public int ActiveBlockValue => Inventory.GetSlotValue(Inventory.ActiveSlotIndex);

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			ComponentCreature = Entity.FindComponent<ComponentCreature>(true);
			ComponentPlayer = Entity.FindComponent<ComponentPlayer>();
			AttackPower = valuesDictionary.GetValue<float>("AttackPower");
		}

		/// <summary>
		/// mode and the three flags are ignored. A TerrainRaycastResult request only casts against
		/// terrain, and any other T only steps along the ray looking for bodies, whereas the host
		/// game's raycast honors these options.
		/// </summary>
		public T? Raycast<T>(Ray3 ray, RaycastMode mode, bool raycastTerrain = true, bool raycastBodies = true, bool raycastMovingBlocks = true) where T : struct
		{
			if (typeof(T) == typeof(TerrainRaycastResult))
			{
				return (T?)(object)Project.FindSubsystem<SubsystemTerrain>(true).Raycast(ray, 5f);
			}
			for (float distance = 0f; distance <= 5f; distance += 0.05f)
			{
				Vector3 p = ray.Position + ray.Direction * distance;
				ComponentBody body = Project.FindSubsystem<SubsystemBodies>(true).m_componentBodies.FirstOrDefault(b => b.Entity != Entity && b.Contains(p));
				if (body != null)
				{
					return (T?)(object)new BodyRaycastResult { Ray = ray, ComponentBody = body, Distance = distance };
				}
			}
			return null;
		}

		public void RemoveActiveTool(int count)
		{
			Inventory.RemoveSlotItems(Inventory.ActiveSlotIndex, count);
		}

		/// <summary>
		/// Wear is kept in the item's data.
		/// </summary>
		public void DamageActiveTool(int damageCount)
		{
			int value = ActiveBlockValue;
			((ComponentInventoryBase)Inventory).m_slots[Inventory.ActiveSlotIndex].Value = Terrain.MakeBlockValue(Terrain.ExtractContents(value), 0, Terrain.ExtractData(value) + damageCount);
		}

		private IEnumerable<SubsystemBlockBehavior> Behaviors(int value) => Project.FindSubsystem<SubsystemBlockBehaviors>(true).GetBlockBehaviors(Terrain.ExtractContents(value)).ToList();

		public bool Interact(Ray3 ray)
		{
			TerrainRaycastResult? result = Raycast<TerrainRaycastResult>(ray, RaycastMode.Interaction);
			return result.HasValue && Behaviors(result.Value.Value).Any(b => b.OnInteract(result.Value, this));
		}

		public bool Use(Ray3 ray) => Behaviors(ActiveBlockValue).Any(b => b.OnUse(ray, this));

		public bool Aim(Ray3 aim, AimState state) => Behaviors(ActiveBlockValue).Any(b => b.OnAim(aim, this, state));
	}
}
