/*
 * Moves a ridden vehicle from its player's input. Update copies the rider's move, turn and jump
 * input into the public order fields and eases the turn rate. When the body stands on something,
 * it applies turning, forward thrust and an optional jump; otherwise it adds a small push that
 * ignores Speed and raises density slightly. Orders are cleared at the end of each Update. Speed
 * and TurnSpeed come from the entity's values, and ComponentCannon may scale them.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentVehicle : Component, IUpdateable
	{
		private SubsystemTime m_subsystemTime;

		private SubsystemAudio m_subsystemAudio;

		private ComponentDamage m_componentDamage;

		private ComponentMount m_componentMount;

		private ComponentBody m_componentBody;

		/// <summary>
		/// Scales forward thrust and caps jump speed; ComponentCannon divides it by 666 and later
		/// multiplies it back.
		/// </summary>
		public float Speed;

		public float TurnSpeed;

		public bool JumpEnable;

		public bool LookControl;

		public bool m_gravityEnabled = true;

		private bool m_jumping;

		private float m_turnSpeed;

		/// <summary>
		/// Orders set from the rider each frame and reset to zero at the end of Update.
		/// </summary>
		public float MoveOrder;

		public float JumpOrder;

		public float LastJumpOrder;

		public float TurnOrder;

		private Random m_random = new Random();

		public float Health { get; private set; }

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			m_subsystemTime = base.Project.FindSubsystem<SubsystemTime>(throwOnError: true);
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(throwOnError: true);
			m_componentMount = Entity.FindComponent<ComponentMount>(throwOnError: true);
			m_componentBody = Entity.FindComponent<ComponentBody>(throwOnError: true);
			m_componentDamage = Entity.FindComponent<ComponentDamage>(throwOnError: true);
			Speed = valuesDictionary.GetValue<float>("MoveSpeed");
			TurnSpeed = valuesDictionary.GetValue<float>("TurnSpeed");
			JumpEnable = valuesDictionary.GetValue<bool>("JumpEnable");
			LookControl = valuesDictionary.GetValue<bool>("LookControl");
		}

		public void Update(float dt)
		{
			ComponentPlayer componentPlayer = m_componentMount.Rider?.Entity.FindComponent<ComponentPlayer>();
			ComponentLocomotion componentLocomotion = m_componentMount.Rider?.Entity.FindComponent<ComponentLocomotion>();
			if (componentPlayer != null && componentLocomotion != null)
			{
				PlayerInput playerInput = componentPlayer.ComponentInput.PlayerInput;
				TurnOrder = playerInput.Move.X;
				MoveOrder = playerInput.Move.Z;
				// Jumps on either the jump button or the rider's own locomotion jump order,
				// whichever is larger.
				JumpOrder = MathUtils.Max(playerInput.Jump ? 1 : 0, componentLocomotion.JumpOrder);
				if (LookControl)
				{
					// LookOrder ends up as (Look.X, Look.Y), with the Y component negated when
					// FlipVerticalAxis is set.
					componentLocomotion.LookOrder = new Vector2(playerInput.Look.X, 0f);
					componentLocomotion.LookOrder += playerInput.Look * (SettingsManager.FlipVerticalAxis ? new Vector2(0f, -1f) : new Vector2(0f, 1f));
				}
			}
			if (m_jumping)
			{
				m_jumping = false;
			}
			// m_turnSpeed eases toward TurnOrder at a rate of 2.5 per second of game time.
			m_turnSpeed += 2.5f * m_subsystemTime.GameTimeDelta * (TurnOrder - m_turnSpeed);
			Quaternion rotation = m_componentBody.Rotation;
			float yaw = MathUtils.Atan2(2f * rotation.Y * rotation.W - 2f * rotation.X * rotation.Z, 1f - 2f * rotation.Y * rotation.Y - 2f * rotation.Z * rotation.Z);
			Vector3 velocity = m_componentBody.Velocity;
			if (m_componentBody.StandingOnValue.HasValue)
			{
				yaw -= TurnSpeed * m_turnSpeed * dt;
				if (MoveOrder != 0f && m_componentBody.StandingOnValue.HasValue)
				{
					velocity += dt * 10f * Speed * MoveOrder * m_componentBody.Matrix.Forward;
				}
				if (JumpEnable && JumpOrder > 0f && (m_componentBody.StandingOnValue.HasValue || m_componentBody.ImmersionFactor > 0.5f) && !m_componentBody.IsSneaking)
				{
					// Adds Saturate(JumpOrder) * Speed to vertical velocity but never goes past
					// Speed. For example, Speed 5, current Y 2 and JumpOrder 1 give min(7, 5) = 5.
					velocity.Y = MathUtils.Min(velocity.Y + MathUtils.Saturate(JumpOrder) * Speed, Speed);
					m_jumping = true;
				}
			}
			else
			{
				velocity += dt * MoveOrder * m_componentBody.Matrix.Forward;
				// While not standing on anything, density rises by 0.0001 on every frame.
				m_componentBody.Density += 0.0001f;
			}
			m_componentBody.Velocity = velocity;
			m_componentBody.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, yaw);
			MoveOrder = 0f;
			TurnOrder = 0f;
			LastJumpOrder = JumpOrder;
			JumpOrder = 0f;
		}

		/// <summary>
		/// Only positive amounts reduce Health, which is clamped at 0.
		/// </summary>
		public void Injure(float amount, ComponentCreature attacker, bool ignoreInvulnerability)
		{
			if (amount > 0f)
			{
				Health = MathUtils.Max(Health - amount, 0f);
			}
		}
	}
}
