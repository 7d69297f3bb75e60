/*
 * Fires a single forward cannon from a mounted body, using the aiming and request state held by
 * ComponentSchooner. Each Update cancels aiming when there is no rider, the rider holds an item or
 * any steering order is set. While aiming, it lights a fuse particle once and nearly stops the
 * vehicle. With a pending request in vect, it fires when slots 0 and 1 hold values 109 and 201 and
 * the 4-second cooldown has passed. Cancel clears the request and the fuse, and restores the
 * vehicle's speeds.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentCannon : ComponentSchooner, IUpdateable
	{
		public void Update(float dt)
		{
			ComponentMiner componentMiner = m_componentMount.Rider?.Entity.FindComponent<ComponentMiner>(throwOnError: true);
			ComponentVehicle componentVehicle = m_componentBody.Entity.FindComponent<ComponentVehicle>();
			// Any active item, or any move, turn or jump order, cancels aiming and drops a pending
			// request on that frame.
			if (componentMiner == null || componentMiner.ActiveBlockValue != 0 || m_componentMount.Rider == null || m_componentBody == null || componentVehicle.MoveOrder != 0f || componentVehicle.TurnOrder != 0f || componentVehicle.JumpOrder != 0f)
			{
				Cancel();
			}
			// lightFuse makes this block run once per aim: it is set false here and set back to
			// true only by Cancel.
			if (isAiming && lightFuse)
			{
				Vector3 fuseOffset = m_componentBody.Matrix.Forward * -0.7f + m_componentBody.Matrix.Up * (1.2f - 0.2f * dt) + m_componentBody.Matrix.Right * 0.2f;
				m_onFireParticleSystem = new FireParticleSystem(m_componentBody.Position + fuseOffset, 0.1f, 16f);
				m_componentBody.m_subsystemParticles.AddParticleSystem(m_onFireParticleSystem);
				lightFuse = false;
				if (movable)
				{
					// Dividing by 666 nearly freezes the vehicle while aiming. movable stops a
					// second division, and Cancel multiplies by the same 666 to bring back the
					// original values.
					componentVehicle.Speed /= 666f;
					componentVehicle.TurnSpeed /= 666f;
					movable = false;
				}
			}
			if (!isAiming && vect != Vector3.Zero && !cannonEnable)
			{
				componentMiner.ComponentPlayer.ComponentGui.DisplaySmallMessage("火炮无法使用", Color.White, bold: false, flipUnderline: false);
				Cancel();
			}
			if (isAiming || vect == Vector3.Zero || !cannonEnable)
			{
				return;
			}
			int num = 0;
			int num2 = 0;
			// Shots available are the smaller of slot 0's count (when it holds 109) and slot 1's
			// count (when it holds 201). A different value in either slot gives 0.
			if (componentChest.GetSlotValue(0) == 109)
			{
				num = componentChest.m_slots[0].Count;
			}
			if (componentChest.GetSlotValue(1) == 201)
			{
				num2 = componentChest.m_slots[1].Count;
			}
			int num3 = Math.Min(num, num2);
			StateMachine stateMachine = new StateMachine();
			// Allows at most one firing attempt per 4 seconds of game time. A request arriving
			// during the cooldown is discarded by Cancel rather than queued.
			if (m_subsystemTime.GameTime >= m_nextUpdateTime)
			{
				if (num3 > 0)
				{
					FireCannon();
				}
				m_nextUpdateTime = m_subsystemTime.GameTime + 4.0;
				stateMachine.Update();
			}
			else
			{
				Cancel();
			}
		}

		public void FireCannon()
		{
			ComponentCreature componentCreature = m_componentMount.Rider.Entity.FindComponent<ComponentCreature>(throwOnError: true);
			Vector3 spread = new Vector3(m_random.Float(-10f, 10f), m_random.Float(-10f, 10f), m_random.Float(-10f, 10f));
			// Only cannonType 0 fires here. Setting it to -1 afterwards means the next shot needs
			// cannonType set to 0 again.
			if (cannonType == 0)
			{
				Vector3 smokeOffset = m_componentBody.Matrix.Up * 1.2f + m_componentBody.Matrix.Forward * 1.5f + m_componentBody.Matrix.Right * 0.1f;
				m_subsystemProjectiles.FireProjectile(105, m_componentBody.Position + new Vector3(0f, 1.51f, 0f), m_componentBody.Matrix.Forward * 320f + new Vector3(0f, vect.Y * 2f, 0f) + spread, Vector3.Zero, componentCreature);
				m_componentBody.m_subsystemParticles.AddParticleSystem(new GunSmokeParticleSystem(m_subsystemTerrain, m_componentBody.Position + smokeOffset, m_componentBody.Matrix.Forward));
				m_subsystemAudio.PlaySound("Audio/ExplosionMedium", 5f, 0f, m_componentBody.Position, 10f, autoDelay: true);
				m_subsystemNoise.MakeNoise(m_componentBody.Position, 1f, 40f);
				// Recoil: pushes the body backwards, against its facing direction.
				m_componentBody.ApplyImpulse(-1.5f * m_componentBody.Matrix.Forward);
				Cancel();
				cannonType = -1;
				componentChest.m_slots[0].Count--;
				componentChest.m_slots[1].Count--;
			}
		}

		public void Cancel()
		{
			ComponentVehicle componentVehicle = m_componentBody.Entity.FindComponent<ComponentVehicle>();
			vect = Vector3.Zero;
			isAiming = false;
			if (m_onFireParticleSystem != null)
			{
				m_onFireParticleSystem.IsStopped = true;
			}
			m_onFireParticleSystem = null;
			lightFuse = true;
			if (!movable)
			{
				componentVehicle.Speed *= 666f;
				componentVehicle.TurnSpeed *= 666f;
				movable = true;
			}
		}
	}
}
