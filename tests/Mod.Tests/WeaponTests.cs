/*
 * Fires the mod's thrown and held weapons in a flat world and checks where their shots end up.
 * Wall raises a block of cells across x -3 to 3 and y 62 to 70 at one z. Aim steps the world and
 * calls the miner's Aim once per step, gathering each new projectile once.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Game;
using Xunit;

namespace Mod.Tests
{
	public class WeaponTests
	{
		private static void Wall(TestWorld world, int z)
		{
			for (int x = -3; x <= 3; x++)
			{
				for (int y = 62; y <= 70; y++)
				{
					world.Get<SubsystemTerrain>().ChangeCell(x, y, z, 3);
				}
			}
		}

		/// <summary>
		/// Aims for the given time, one Aim call a step; returns the projectiles fired.
		/// </summary>
		private static List<Projectile> Aim(TestWorld world, Ray3 ray, float seconds)
		{
			List<Projectile> shots = new List<Projectile>();
			// Twenty Aim calls per requested second: 1 s gives 20 calls and 0.5 s gives 10.
			for (int i = 0; i < seconds * 20f; i++)
			{
				world.Step();
				world.Miner.Aim(ray, AimState.InProgress);
				// Projectiles stay in the subsystem's list across steps, so only those not yet
				// gathered are added.
				shots.AddRange(world.Get<SubsystemProjectiles>().Projectiles.Where(p => !shots.Contains(p)));
			}
			return shots;
		}

		[Fact]
		public void J7_ThunderSwordFiresWearingBulletsThatExplodeOnlyFarAway()
		{
			TestWorld world = new TestWorld();
			Wall(world, 21);
			world.Hold(1005, 1);
			Ray3 ray = world.RayTo(new Vector3(0.5f, 65.6f, 21f));
			List<Projectile> shots = Aim(world, ray, 1f);
			// About one shot every other Aim call over the 20.
			Assert.InRange(shots.Count, 9, 11);
			foreach (Projectile shot in shots)
			{
				Assert.Equal(749, shot.Value);
				Assert.Same(world.Miner.ComponentCreature, shot.Owner);
				Assert.IsType<SmokeTrailParticleSystem>(shot.TrailParticleSystem);
				Assert.True(shot.IsIncendiary);
			}
			// One point of wear a shot, kept in the sword's data.
			Assert.Equal(Terrain.MakeBlockValue(1005, 0, shots.Count), world.Inventory.GetSlotValue(0));
			world.Run(0.2f);
			List<Explosion> explosions = world.Get<SubsystemExplosions>().Explosions;
			Assert.Equal(shots.Count, explosions.Count);
			foreach (Explosion explosion in explosions)
			{
				Point3 p = explosion.Point;
				float distance = Vector3.Distance(new Vector3(p.X, p.Y, p.Z), world.PlayerBody.Position);
				Assert.InRange(distance, 18f, 21f);
				// Pressure goes with the square of the distance: an explosion 20 from the player
				// has pressure 20 × 20 / 4 = 100.
				Assert.Equal(distance * distance / 4f, explosion.Pressure, 2);
			}
			// Each far explosion comes with five lightning strikes.
			Assert.Equal(5 * shots.Count, world.Get<SubsystemSky>().LightningStrikes.Count);
			SubsystemThunderSwordBlockBehavior sword = world.Get<SubsystemThunderSwordBlockBehavior>();
			world.Miner.Aim(ray, AimState.Cancelled);
			// Cancelling the aim removes its start time from the behaviour's table.
			Assert.Empty(sword.m_aimStartTimes);
			// Bullets that hit within 5 of the player make no explosion and no lightning.
			Wall(world, 4);
			List<Projectile> close = Aim(world, ray, 0.5f);
			world.Run(0.2f);
			Assert.NotEmpty(close);
			Assert.All(close, p => Assert.True(p.ToRemove));
			// Counts equal to the first round's show that the close shots added none.
			Assert.Equal(shots.Count, explosions.Count);
			Assert.Equal(5 * shots.Count, world.Get<SubsystemSky>().LightningStrikes.Count);
		}

		[Fact]
		public void J8_FarBoomerangTurnsIntoPickableFlyingBack()
		{
			TestWorld world = new TestWorld();
			// Other bodies in the world don't add to the pull back.
			for (int i = 0; i < 20; i++)
			{
				world.Add("Goat", new Vector3(30.5f + i, 64f, 30.5f));
			}
			SubsystemProjectiles projectiles = world.Get<SubsystemProjectiles>();
			ComponentCreature thrower = world.Miner.ComponentCreature;
			Projectile near = projectiles.FireProjectile(1004, new Vector3(0.5f, 65f, -4.5f), new Vector3(0f, 0f, -1f), Vector3.Zero, thrower);
			// The near boomerang starts 5 from the player along -Z, and the far one starts 16
			// away.
			Projectile far = projectiles.FireProjectile(1004, new Vector3(0.5f, 65f, -15.5f), new Vector3(0f, 0f, -1f), Vector3.Zero, thrower);
			world.Step();
			world.Step();
			Assert.True(far.ToRemove);
			// Two steps later only the far one has been removed; the near one is still a
			// projectile.
			Assert.Equal(new[] { near }, projectiles.Projectiles);
			Pickable pickable = Assert.Single(world.Get<SubsystemPickables>().Pickables);
			Assert.Equal(1004, pickable.Value);
			float distance = Vector3.Distance(pickable.Position, world.PlayerBody.Position);
			Assert.InRange(distance, 10f, 16f);
			world.Run(0.2f);
			// Within 0.2 s the pickable closes on the player by more than 2.
			Assert.True(Vector3.Distance(pickable.Position, world.PlayerBody.Position) < distance - 2f);
			// Another of the thrower's projectiles, shot to the side, doesn't push it off course.
			projectiles.FireProjectile(23, new Vector3(0.5f, 66f, 0.5f), new Vector3(30f, 15f, 0f), Vector3.Zero, thrower);
			world.Run(0.3f);
			Assert.InRange(pickable.Position.X, 0f, 1f);
		}
	}
}
