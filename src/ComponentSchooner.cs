/*
 * Fires broadside cannons from a ridden ship, using items stored in the ship's chest. A pending
 * shot is marked by a non-zero vect together with cannonType 1 (left) or 2 (right). Update checks
 * for a rider, the aiming flag, cannonEnable and a 4-second cooldown. FireShipCannon then fires as
 * many shots as both the ammunition from GetShipShellCount and that side's cannon count from
 * GetCannonCount allow, and subtracts them from chest slots 1 and 2. Handling a request clears
 * vect and resets cannonType to -1. ComponentCannon derives from this class and shares these
 * public fields.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public class ComponentSchooner : Component, IUpdateable
	{
		public SubsystemAudio m_subsystemAudio;

		public ComponentMount m_componentMount;

		public ComponentBody m_componentBody;

		public ComponentChest componentChest;

		public SubsystemProjectiles m_subsystemProjectiles;

		public SubsystemTerrain m_subsystemTerrain;

		public SubsystemNoise m_subsystemNoise;

		public SubsystemTime m_subsystemTime;

		public ExplosionParticleSystem m_explosionParticleSystem;

		/// <summary>
		/// While true, Update ignores pending fire requests and leaves them in place.
		/// </summary>
		public bool isAiming = false;

		/// <summary>
		/// Pending fire request; Vector3.Zero means none. ComponentCannon also adds its Y
		/// component, doubled, to the shot velocity.
		/// </summary>
		public Vector3 vect = Vector3.Zero;

		public bool cannonEnable;

		/// <summary>
		/// Chooses what fires: 1 is the left side and 2 the right side in FireShipCannon, 0 is the
		/// forward shot in ComponentCannon, and -1 is set after a shot.
		/// </summary>
		public int cannonType;

		/// <summary>
		/// Game time before which new requests are dropped; it is set 4 seconds after each firing
		/// attempt.
		/// </summary>
		public double m_nextUpdateTime;

		/// <summary>
		/// True while the vehicle's speeds are at full value. ComponentCannon uses it to keep its
		/// divide-by-666 and multiply-by-666 steps paired.
		/// </summary>
		public bool movable;

		/// <summary>
		/// True when the next aiming frame should spawn a fuse particle system.
		/// </summary>
		public bool lightFuse;

		public FireParticleSystem m_onFireParticleSystem;

		public Random m_random = new Random();

		public UpdateOrder UpdateOrder => UpdateOrder.Default;

		/// <summary>
		/// Sets lightFuse, movable and cannonEnable to true, so a freshly loaded entity starts at
		/// full speed and able to fire.
		/// </summary>
		public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
			componentChest = Entity.FindComponent<ComponentChest>();
			m_subsystemProjectiles = base.Project.FindSubsystem<SubsystemProjectiles>(throwOnError: true);
			m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(throwOnError: true);
			m_subsystemAudio = base.Project.FindSubsystem<SubsystemAudio>(throwOnError: true);
			m_componentMount = Entity.FindComponent<ComponentMount>(throwOnError: true);
			m_componentBody = Entity.FindComponent<ComponentBody>(throwOnError: true);
			m_subsystemNoise = base.Project.FindSubsystem<SubsystemNoise>(throwOnError: true);
			m_subsystemTime = base.Project.FindSubsystem<SubsystemTime>(throwOnError: true);
			m_explosionParticleSystem = new ExplosionParticleSystem();
			lightFuse = true;
			movable = true;
			cannonEnable = true;
		}

		public void Update(float dt)
		{
			// A request left by a rider who got off is dropped, so it doesn't fire later.
			if (m_componentMount.Rider == null)
			{
				vect = Vector3.Zero;
				return;
			}
			ComponentMiner componentMiner = m_componentMount.Rider.Entity.FindComponent<ComponentMiner>(throwOnError: true);
			int shipShellCount = GetShipShellCount();
			int leftCannonCount = GetCannonCount(1);
			int rightCannonCount = GetCannonCount(2);
			if (!isAiming && vect != Vector3.Zero && !cannonEnable)
			{
				componentMiner.ComponentPlayer.ComponentGui.DisplaySmallMessage("火炮无法使用", Color.White, bold: false, flipUnderline: false);
				vect = Vector3.Zero;
			}
			if (isAiming || vect == Vector3.Zero || !cannonEnable)
			{
				return;
			}
			StateMachine stateMachine = new StateMachine();
			// When the cooldown has not yet elapsed, the request is cleared instead of being kept
			// for later.
			if (m_subsystemTime.GameTime >= m_nextUpdateTime)
			{
				FireShipCannon(componentMiner, shipShellCount, leftCannonCount, rightCannonCount);
				m_nextUpdateTime = m_subsystemTime.GameTime + 4.0;
				stateMachine.Update();
			}
			else
			{
				vect = Vector3.Zero;
			}
		}

		public void FireShipCannon(ComponentMiner miner, int fireCount, int leftCount, int rightCount)
		{
			ComponentCreature componentCreature = m_componentMount.Rider.Entity.FindComponent<ComponentCreature>(throwOnError: true);
			// One random offset, up to 10 on each axis, is shared by every shot of this volley.
			Vector3 spread = new Vector3(m_random.Float(-10f, 10f), m_random.Float(-10f, 10f), m_random.Float(-10f, 10f));
			if (cannonType == 1)
			{
				if (fireCount > 0 && leftCount > 0)
				{
					// Shots are min(ammunition, cannons). For example, 5 ammunition and 3 left
					// cannons fire 3 shots, spaced 0, 1.5 and 3 units forward along the hull.
					int shots = Math.Min(fireCount, leftCount);
					for (int i = 0; i < shots; i++)
					{
						Vector3 muzzleOffset = m_componentBody.Matrix.Forward * -1.5f + m_componentBody.Matrix.Up * 2.5f + m_componentBody.Matrix.Right * -2.7f;
						Vector3 cannonOffset = m_componentBody.Matrix.Forward * i * 1.5f;
						m_subsystemProjectiles.FireProjectile(105, m_componentBody.Position + muzzleOffset + cannonOffset, m_componentBody.Matrix.Right * -320f + spread, Vector3.Zero, componentCreature);
						m_componentBody.m_subsystemParticles.AddParticleSystem(new GunSmokeParticleSystem(m_subsystemTerrain, m_componentBody.Position + muzzleOffset + cannonOffset, -m_componentBody.Matrix.Right));
						m_subsystemAudio.PlaySound("Audio/ExplosionMedium", 5f, 0f, m_componentBody.Position, 10f, autoDelay: true);
						m_subsystemNoise.MakeNoise(m_componentBody.Position, 1f, 40f);
					}
					if (shots > 0)
					{
						componentChest.m_slots[1].Count -= shots;
						componentChest.m_slots[2].Count -= shots;
					}
					// Shows what remains in slots 1 and 2 after the volley.
					miner.ComponentPlayer.ComponentGui.DisplaySmallMessage("火药:" + componentChest.m_slots[1].Count + ";炮弹:" + componentChest.m_slots[2].Count, Color.White, bold: false, flipUnderline: false);
				}
				if (leftCount <= 0)
				{
					miner.ComponentPlayer.ComponentGui.DisplaySmallMessage("左舷没有可用的火炮", Color.White, bold: false, flipUnderline: false);
				}
				// The request is cleared even when nothing fired, for example when there was no
				// ammunition.
				vect = Vector3.Zero;
				cannonType = -1;
			}
			// A left volley has just set cannonType to -1, so the right branch never runs in the
			// same call.
			if (cannonType != 2)
			{
				return;
			}
			if (fireCount > 0 && rightCount > 0)
			{
				int shots = Math.Min(fireCount, rightCount);
				for (int j = 0; j < shots; j++)
				{
					Vector3 muzzleOffset = m_componentBody.Matrix.Forward * -1.5f + m_componentBody.Matrix.Up * 2.5f + m_componentBody.Matrix.Right * 2.7f;
					Vector3 cannonOffset = m_componentBody.Matrix.Forward * j * 1.5f;
					m_subsystemProjectiles.FireProjectile(105, m_componentBody.Position + muzzleOffset + cannonOffset, m_componentBody.Matrix.Right * 320f + spread, Vector3.Zero, componentCreature);
					m_componentBody.m_subsystemParticles.AddParticleSystem(new GunSmokeParticleSystem(m_subsystemTerrain, m_componentBody.Position + muzzleOffset + cannonOffset, m_componentBody.Matrix.Right));
					m_subsystemAudio.PlaySound("Audio/ExplosionMedium", 5f, 0f, m_componentBody.Position, 10f, autoDelay: true);
					m_subsystemNoise.MakeNoise(m_componentBody.Position, 1f, 40f);
				}
				if (shots > 0)
				{
					componentChest.m_slots[1].Count -= shots;
					componentChest.m_slots[2].Count -= shots;
				}
				miner.ComponentPlayer.ComponentGui.DisplaySmallMessage("火药:" + componentChest.m_slots[1].Count + ";炮弹:" + componentChest.m_slots[2].Count, Color.White, bold: false, flipUnderline: false);
			}
			if (rightCount <= 0)
			{
				miner.ComponentPlayer.ComponentGui.DisplaySmallMessage("右舷没有可用的火炮", Color.White, bold: false, flipUnderline: false);
			}
			vect = Vector3.Zero;
			cannonType = -1;
		}

		/// <summary>
		/// Ammunition is the smaller of slot 1's count when it holds 109 and slot 2's count when it
		/// holds 201. For example, counts 8 and 5 give 5, and a different value in either slot
		/// gives 0.
		/// </summary>
		public int GetShipShellCount()
		{
			int num = 0;
			int num2 = 0;
			if (componentChest.GetSlotValue(1) == 109)
			{
				num = componentChest.m_slots[1].Count;
			}
			if (componentChest.GetSlotValue(2) == 201)
			{
				num2 = componentChest.m_slots[2].Count;
			}
			return Math.Min(num, num2);
		}

		/// <summary>
		/// Counts chest slots holding 1008 in two columns, stepping by 4. The first loop visits
		/// indices -4, 0, 4, … and the second -1, 3, 7, …. Side 1 returns the first count; any
		/// other side returns the second.
		/// </summary>
		public int GetCannonCount(int side)
		{
			int num = 0;
			int num2 = 0;
			for (int i = -4; i < componentChest.SlotsCount; i += 4)
			{
				if (componentChest.GetSlotValue(i) == 1008)
				{
					num++;
				}
			}
			for (int j = -1; j < componentChest.SlotsCount; j += 4)
			{
				if (componentChest.GetSlotValue(j) == 1008)
				{
					num2++;
				}
			}
			if (side != 1)
			{
				return num2;
			}
			return num;
		}
	}
}
