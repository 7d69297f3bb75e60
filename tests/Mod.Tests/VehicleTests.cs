/*
 * Drives the mod's vehicles through the player's input, as a rider would. Ride adds an entity and
 * mounts the player on it, and Input replaces the player's move and optional aim on each call.
 * Fire aims for one step, then clears the aim for the next, which is when a shot leaves. Fill and
 * Count work on a vehicle's chest slots, Shells counts live projectiles of value 105, and Click
 * presses the inventory button and steps.
 */
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class VehicleTests
	{
		private static Entity Ride(TestWorld world, string template, Vector3 position)
		{
			Entity entity = world.Add(template, position);
			world.Player.ComponentRider.StartMounting(entity.FindComponent<ComponentMount>(true));
			return entity;
		}

		private static void Input(TestWorld world, Vector3 move, Vector3? aim = null)
		{
			// A ray is built only when an aim is given; otherwise Aim is null, which is the
			// release that Fire relies on.
			world.Player.ComponentInput.PlayerInput = new PlayerInput { Move = move, Aim = aim.HasValue ? new Ray3(world.PlayerBody.Position, aim.Value) : null };
		}

		/// <summary>
		/// Aims toward a screen point for one step, then lets go for one step (the shot).
		/// </summary>
		private static void Fire(TestWorld world, Vector3 aim)
		{
			Input(world, Vector3.Zero, aim);
			world.Step();
			Input(world, Vector3.Zero);
			world.Step();
		}

		private static void Fill(Entity entity, int slot, int value, int count)
		{
			ComponentChest chest = entity.FindComponent<ComponentChest>(true);
			chest.m_slots[slot].Value = value;
			chest.m_slots[slot].Count = count;
		}

		private static int Count(Entity entity, int slot) => entity.FindComponent<ComponentChest>(true).m_slots[slot].Count;

		private static int Shells(TestWorld world) => world.Get<SubsystemProjectiles>().Projectiles.Count(p => p.Value == 105);

		private static void Click(TestWorld world)
		{
			world.Player.ComponentGui.m_inventoryButtonWidget.Click();
			world.Step();
		}

		[Fact]
		public void J27_UsingItemsPlacesSchoonerAndCannon()
		{
			TestWorld world = new TestWorld();
			world.Hold(1009, 2);
			Assert.True(world.Miner.Use(world.RayTo(new Vector3(0.5f, 64f, -2.5f))));
			world.Hold(1008, 1, 1);
			Assert.True(world.Miner.Use(world.RayTo(new Vector3(2.5f, 64f, -1.5f))));
			// Each Single demands exactly one entity with that component, so each use placed
			// exactly one vehicle.
			Entity schooner = world.Project.Entities.Single(e => e.FindComponent<ComponentShip>() != null);
			Entity cannon = world.Project.Entities.Single(e => e.FindComponent<ComponentCannon>() != null);
			Assert.Null(schooner.FindComponent<ComponentCannon>());
			Assert.True(Vector3.Distance(new Vector3(0.5f, 64f, -2.5f), schooner.FindComponent<ComponentBody>(true).Position) < 0.1f);
			Assert.True(Vector3.Distance(new Vector3(2.5f, 64f, -1.5f), cannon.FindComponent<ComponentBody>(true).Position) < 0.1f);
			Assert.Equal(1, world.Count(1009));
			Assert.Equal(0, world.Count(1008));
		}

		[Fact]
		public void J22_MountedPlayerIsSafeAimsSidesAndOpensWindows()
		{
			TestWorld world = new TestWorld();
			ComponentHealth health = world.Miner.ComponentCreature.ComponentHealth;
			Entity schooner = Ride(world, "Schooner", new Vector3(0.5f, 64f, -5f));
			ComponentSchooner guns = schooner.FindComponent<ComponentSchooner>(true);
			world.Step();
			Assert.True(health.IsInvulnerable);
			Assert.True(world.Player.m_isDigBlocked);
			// Aiming toward -X sets cannonType 1 and aiming toward +X sets 2, so the sign of the
			// aim's X picks the side.
			Input(world, Vector3.Zero, new Vector3(-1f, 0f, 0f));
			world.Step();
			Assert.Equal(1, guns.cannonType);
			Input(world, Vector3.Zero, new Vector3(1f, 0.2f, -0.3f));
			world.Step();
			Assert.Equal(2, guns.cannonType);
			Input(world, Vector3.Zero);
			Click(world);
			Assert.Equal("船舱-纵帆船", world.ModalWidget<CabinWidget>().Children.Find<LabelWidget>("ChestLabel").Text);
			world.Player.ComponentRider.StartDismounting();
			world.Step();
			Assert.False(health.IsInvulnerable);
			Ride(world, "Cannon", new Vector3(3.5f, 64f, -2f));
			Click(world);
			Click(world);
			Assert.Equal("轻型铜管炮", world.ModalWidget<CabinWidget>().Children.Find<LabelWidget>("ChestLabel").Text);
		}

		[Fact]
		public void J23_BroadsideFiresOneShellPerCannonAndPair()
		{
			TestWorld world = new TestWorld();
			Entity schooner = Ride(world, "Schooner", new Vector3(0.5f, 64f, -5f));
			Fill(schooner, 1, 109, 5);
			Fill(schooner, 2, 201, 5);
			foreach (int slot in new[] { 0, 4, 8 })
			{
				// Three items of 1008, the value whose use places a cannon, go in slots 0, 4 and
				// 8.
				Fill(schooner, slot, 1008, 1);
			}
			world.Step();
			Fire(world, new Vector3(-1f, 0f, 0f));
			// Three shells for three cannons, and slots 1 and 2 each drop from 5 to 2, one item of
			// each per cannon; the message reports the 2 and 2 left.
			Assert.Equal(3, Shells(world));
			Assert.Equal(2, Count(schooner, 1));
			Assert.Equal(2, Count(schooner, 2));
			Assert.Contains("火药:2;炮弹:2", world.Player.ComponentGui.Messages);
			// Firing again at once spends nothing: no new shells, and slot 1 stays at 2.
			Fire(world, new Vector3(-1f, 0f, 0f));
			Assert.Equal(3, Shells(world));
			Assert.Equal(2, Count(schooner, 1));
			world.Run(4f);
			// After 4 s, aiming toward +X spends nothing from slot 1, and the last GUI message is
			// the one checked.
			Fire(world, new Vector3(1f, 0f, 0f));
			Assert.Equal(2, Count(schooner, 1));
			Assert.Equal("右舷没有可用的火炮", world.Player.ComponentGui.Messages.Last());
			// A rider who gets off while aiming leaves no broadside to fire when next aboard.
			world.Run(4f);
			Input(world, Vector3.Zero, new Vector3(-1f, 0f, 0f));
			world.Step();
			world.Player.ComponentRider.StartDismounting();
			Input(world, Vector3.Zero);
			world.Run(1f);
			// Half a second after remounting, slot 1 is still 2, so the aim held at the dismount
			// was not fired.
			world.Player.ComponentRider.StartMounting(schooner.FindComponent<ComponentMount>(true));
			world.Run(0.5f);
			Assert.Equal(2, Count(schooner, 1));
		}

		[Fact]
		public void J24_CannonFiresEveryFourSecondsAndHoldsStillWhileAiming()
		{
			TestWorld world = new TestWorld();
			Entity cannon = Ride(world, "Cannon", new Vector3(0.5f, 64f, -3f));
			ComponentVehicle vehicle = cannon.FindComponent<ComponentVehicle>(true);
			Fill(cannon, 0, 109, 3);
			Fill(cannon, 1, 201, 3);
			world.Step();
			// While the aim is held for 0.5 s, both speeds are down to 1/666 and no shell has
			// left.
			Input(world, Vector3.Zero, new Vector3(0f, 0.1f, -1f));
			world.Run(0.5f);
			Assert.Equal(1f / 666f, vehicle.Speed, 5);
			Assert.Equal(1f / 666f, vehicle.TurnSpeed, 5);
			Assert.Equal(0, Shells(world));
			Input(world, Vector3.Zero);
			// Clearing the aim fires the one shell and puts both speeds back to 1.
			world.Step();
			Assert.Equal(1, Shells(world));
			Assert.Equal(1f, vehicle.Speed, 4);
			Assert.Equal(1f, vehicle.TurnSpeed, 4);
			// Straight after that shot, another Fire spends nothing: slots 0 and 1 go from 3 to 2
			// on the first shot only.
			Fire(world, new Vector3(0f, 0f, -1f));
			Assert.Equal(2, Count(cannon, 0));
			Assert.Equal(2, Count(cannon, 1));
			world.Run(4f);
			int before = Shells(world);
			// After 4 s the next Fire adds one shell and takes the slots from 2 to 1.
			Fire(world, new Vector3(0f, 0f, -1f));
			Assert.Equal(before + 1, Shells(world));
			Assert.Equal(1, Count(cannon, 0));
			Assert.Equal(1, Count(cannon, 1));
		}

		[Fact]
		public void J24_CannonLeftWhileAimingStopsAimingAndMovesAgain()
		{
			TestWorld world = new TestWorld();
			Entity cannon = Ride(world, "Cannon", new Vector3(0.5f, 64f, -3f));
			ComponentVehicle vehicle = cannon.FindComponent<ComponentVehicle>(true);
			world.Step();
			Input(world, Vector3.Zero, new Vector3(0f, 0.1f, -1f));
			world.Step();
			Assert.Equal(1f / 666f, vehicle.Speed, 5);
			world.Player.ComponentRider.StartDismounting();
			world.Run(1f);
			Assert.Equal(1f, vehicle.Speed, 4);
			Assert.Equal(1f, vehicle.TurnSpeed, 4);
		}

		[Fact]
		public void J25_GroundedVehicleDrivesAndTurnsButOnlyDriftsInAir()
		{
			TestWorld world = new TestWorld();
			ComponentBody body = Ride(world, "Cannon", new Vector3(0.5f, 64f, -3f)).FindComponent<ComponentBody>(true);
			world.Step();
			Input(world, new Vector3(0f, 0f, 1f));
			world.Run(1f);
			// A move of +Z drives the body toward -Z, past -3.3 within a second.
			Assert.True(body.Position.Z < -3.3f);
			Input(world, new Vector3(1f, 0f, 0f));
			world.Run(1f);
			// A sideways move turns the vehicle until the size of its forward X is over 0.3.
			Assert.True(System.MathF.Abs(body.Matrix.Forward.X) > 0.3f);
			body.Position = new Vector3(0.5f, 90f, -3f);
			body.Velocity = Vector3.Zero;
			body.Rotation = Quaternion.Identity;
			Input(world, new Vector3(1f, 0f, 1f));
			world.Run(1f);
			Assert.Null(body.StandingOnValue);
			// In the air it does not turn at all and moves only 0.01 to 0.6 toward -Z.
			Assert.Equal(0f, body.Matrix.Forward.X, 4);
			Assert.InRange(-3f - body.Position.Z, 0.01f, 0.6f);
		}

		[Fact]
		public void J26_ShipSteersAfloatSinksWithDamageAndDropsItsRider()
		{
			TestWorld world = new TestWorld();
			SubsystemTerrain terrain = world.Get<SubsystemTerrain>();
			for (int x = -1; x <= 1; x++)
			{
				for (int z = -14; z <= -3; z++)
				{
					for (int y = 61; y <= 63; y++)
					{
						// A water pool 3 wide, 12 long and 3 deep, from x -1 to 1 and z -14 to -3.
						terrain.ChangeCell(x, y, z, WaterBlock.Index);
					}
				}
			}
			ComponentBody grounded = world.Add("Schooner", new Vector3(8.5f, 64f, -6f)).FindComponent<ComponentBody>(true);
			for (int i = 0; i < 20; i++)
			{
				grounded.Entity.FindComponent<ComponentShip>(true).MoveOrder = 1f;
				world.Step();
			}
			// This schooner sits on ground outside the pool, and twenty steps of MoveOrder 1 leave
			// its Z exactly where it was.
			Assert.Equal(-6f, grounded.Position.Z);
			Entity ship = Ride(world, "Schooner", new Vector3(0.5f, 63f, -6f));
			ComponentBody body = ship.FindComponent<ComponentBody>(true);
			ComponentDamage damage = ship.FindComponent<ComponentDamage>(true);
			world.Run(2f);
			Assert.InRange(body.ImmersionFactor, 0.3f, 0.9f);
			Input(world, new Vector3(0.5f, 0f, 1f));
			world.Run(1.5f);
			// Driving forward with some sideways move for 1.5 s carries it past z -7 and turns it.
			Assert.True(body.Position.Z < -7f);
			Assert.True(System.MathF.Abs(body.Matrix.Forward.X) > 0.05f);
			Input(world, Vector3.Zero);
			// Below two thirds of its hitpoints it floats lower, below a third it sinks.
			float afloat = body.ImmersionFactor;
			damage.Damage(0.4f);
			world.Run(2f);
			Assert.True(body.ImmersionFactor > afloat + 0.1f);
			damage.Damage(0.3f);
			world.Run(5f);
			// After the second hit the density is 1.15, the sinking sound has played twice, and
			// the ship is almost fully immersed.
			Assert.Equal(1.15f, body.Density);
			Assert.Equal(2, world.Get<SubsystemAudio>().Sounds.Count(s => s == "Audio/Sinking"));
			Assert.True(body.ImmersionFactor > 0.95f);
			Assert.True(damage.Hitpoints < 0.3f);
			Assert.Null(world.Player.ComponentRider.Mount);
			Assert.Null(ship.FindComponent<ComponentMount>(true).Rider);
		}
	}
}
