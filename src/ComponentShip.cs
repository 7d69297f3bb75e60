/*
 * Drives a ridden boat whose buoyancy and steering depend on damage and immersion. Each Update
 * sets body density to 0.7 below 0.66 hitpoints and to 1.15 below 0.33, playing a sound when a
 * threshold is crossed. It turns and pushes the hull from the orders only while the hull is partly
 * in water. A nearly submerged hull takes damage and its rider is dismounted, and the orders are
 * cleared at the end of each Update.
 */
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentShip : ComponentBoat, IUpdateable
	{
		public float moveSpeed;

		public Random m_random = new Random();

		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			base.Load(valuesDictionary, idToEntityMap);
			moveSpeed = valuesDictionary.GetValue<float>("MoveSpeed");
		}

		public void Update(float dt)
		{
			bool afloat = m_componentBody.ImmersionFactor > 0f;
			if (m_componentDamage.Hitpoints < 0.33f)
			{
				m_componentBody.Density = 1.15f;
				// Hitpoints minus HitpointsChange gives the value before this frame's change, so
				// the sound plays only on the crossing frame. For example, 0.30 with a change of
				// -0.10 gives 0.40, which is at least 0.33.
				if (m_componentDamage.Hitpoints - m_componentDamage.HitpointsChange >= 0.33f && afloat)
				{
					m_subsystemAudio.PlaySound("Audio/Sinking", 1f, 0f, m_componentBody.Position, 4f, autoDelay: true);
				}
			}
			else if (m_componentDamage.Hitpoints < 0.66f)
			{
				m_componentBody.Density = 0.7f;
				if (m_componentDamage.Hitpoints - m_componentDamage.HitpointsChange >= 0.66f && afloat)
				{
					m_subsystemAudio.PlaySound("Audio/Sinking", 1f, 0f, m_componentBody.Position, 4f, autoDelay: true);
				}
			}
			bool submerged = m_componentBody.ImmersionFactor > 0.95f;
			// Steering needs the hull between 1% and 95% immersed and resting on neither a block
			// nor another body.
			bool canSteer = !submerged && m_componentBody.ImmersionFactor > 0.01f && !m_componentBody.StandingOnValue.HasValue && m_componentBody.StandingOnBody == null;
			// m_turnSpeed eases toward TurnOrder at a rate of 2.5 per second of game time, so
			// turning ramps up and down smoothly.
			m_turnSpeed += 2.5f * m_subsystemTime.GameTimeDelta * (base.TurnOrder - m_turnSpeed);
			Quaternion rotation = m_componentBody.Rotation;
			float yaw = MathUtils.Atan2(2f * rotation.Y * rotation.W - 2f * rotation.X * rotation.Z, 1f - 2f * rotation.Y * rotation.Y - 2f * rotation.Z * rotation.Z);
			if (canSteer && moveSpeed != 0f)
			{
				yaw -= m_turnSpeed * dt;
			}
			// Rebuilding the rotation from yaw alone also removes any pitch or roll on every
			// frame.
			m_componentBody.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, yaw);
			if (canSteer && base.MoveOrder != 0f)
			{
				m_componentBody.Velocity += dt * moveSpeed * base.MoveOrder * m_componentBody.Matrix.Forward;
			}
			if (submerged)
			{
				m_componentDamage.Damage(0.005f * dt);
				if (m_componentMount.Rider != null)
				{
					m_componentMount.Rider.StartDismounting();
				}
			}
			base.MoveOrder = 0f;
			base.TurnOrder = 0f;
		}
	}
}
