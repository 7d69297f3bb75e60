using System.Collections.Generic;
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class NpcTests
	{
		static T C<T>(Entity e) where T : class => e.FindComponent<T>(true);

		static Entity Npc(TestWorld w, string name, float x, float z, string camp = null)
		{
			Entity e = w.Add(name, new Vector3(x, 64f, z));
			if (camp != null)
			{
				C<ComponentIntelligent>(e).camp = camp;
			}
			return e;
		}

		static int Cell(TestWorld w, int x, int y, int z) => w.Terrain.GetCellValue(x, y, z);

		[Fact]
		public void J9_SpawnerItemsSpawnTheirCreatureWhereUsed()
		{
			TestWorld w = new TestWorld();
			string[] names = { "Vagrant", "Farmer", "Hunter", "Hunter2", "Pheasant", "Goat", "WanderingMerchant" };
			Vector3 ground = new Vector3(0.5f, 64f, -1.5f);
			for (int data = 0; data <= 8; data++)
			{
				w.Hold(Terrain.MakeBlockValue(1006, 0, data), 2);
				int entities = w.Project.Entities.Count;
				w.Miner.Use(w.RayTo(ground));
				// Eggs (data 0, 1) spawn nothing and are not used up.
				Assert.Equal(data < 2 ? 2 : 1, w.Inventory.m_slots[0].Count);
				Assert.Equal(entities + (data < 2 ? 0 : 1), w.Project.Entities.Count);
				if (data >= 2)
				{
					Entity e = w.Project.Entities.Last();
					Assert.Equal(names[data - 2], e.ValuesDictionary.DatabaseObject.Name);
					Assert.True(Vector3.Distance(ground, C<ComponentBody>(e).Position) < 0.1f);
				}
			}
			Assert.Empty(w.Get<SubsystemProjectiles>().Projectiles);
		}

		static void AssertCamp(Entity e, string camp, int kept)
		{
			Assert.Equal(camp, C<ComponentHerdBehavior>(e).HerdName);
			Assert.Equal(camp == "Player", C<ComponentSummonBehavior>(e).m_isEnabled);
			Assert.Equal(camp != "Player", C<ComponentSpawn>(e).AutoDespawn);
			Assert.Equal(kept, C<ComponentNPCInventory>(e).GetSlotCount(0));
		}

		[Fact]
		public void J12_HerdSummonDespawnAndInventoryFollowTheCamp()
		{
			TestWorld w = new TestWorld();
			Entity v = Npc(w, "Vagrant", 5.5f, 5.5f), m = Npc(w, "WanderingMerchant", 10.5f, 5.5f), h = Npc(w, "Hunter", 15.5f, 5.5f);
			C<ComponentNPCInventory>(v).AddSlotItems(0, 2, 5);
			C<ComponentNPCInventory>(m).AddSlotItems(0, 2, 5);
			w.Step();
			AssertCamp(v, "Native", 0);
			AssertCamp(m, "Merchant", 5);
			Assert.True(C<ComponentCollectDropsBehavior>(h).enable);
			Assert.False(C<ComponentCollectDropsBehavior>(v).enable);
			C<ComponentIntelligent>(v).camp = "Player";
			C<ComponentNPCInventory>(v).AddSlotItems(0, 2, 5);
			w.Step();
			AssertCamp(v, "Player", 5);
		}

		/// <summary>
		/// A hunter of the camp, holding its weapon with its ammunition (10 arrows unless given) in
		/// NPC slot 3, chasing a goat the distance away; one step run.
		/// </summary>
		static (TestWorld, Entity, ComponentCreature) Archer(string camp, float distance, string template = "Hunter", int ammo = 192, int count = 10)
		{
			TestWorld w = new TestWorld();
			Entity h = Npc(w, template, 20.5f, 5.5f, camp);
			C<ComponentNPCInventory>(h).AddSlotItems(3, ammo, count);
			ComponentCreature goat = C<ComponentCreature>(Npc(w, "Goat", 20.5f, 5.5f + distance));
			C<ComponentChaseBehavior>(h).Attack(goat, 20f, 20f, true);
			w.Step();
			return (w, h, goat);
		}

		[Fact]
		public void J13_BowmanShootsArrowsAtATargetInRange()
		{
			(TestWorld w, Entity h, ComponentCreature goat) = Archer("Player", 6f);
			Projectile p = Assert.Single(w.Get<SubsystemProjectiles>().Projectiles);
			Assert.Equal(192, p.Value);
			Assert.Same(C<ComponentCreature>(h), p.Owner);
			Assert.True(Vector3.Dot(Vector3.Normalize(p.Velocity), Vector3.Normalize(goat.ComponentBody.Position - p.Position)) > 0.9f);
			Assert.Equal(9, C<ComponentNPCInventory>(h).GetSlotCount(3));
			// The bow's cooldown at this distance is 3 to 4 s.
			List<string> sounds = w.Get<SubsystemAudio>().Sounds;
			w.Run(2.9f);
			Assert.Single(sounds, "Audio/Bow");
			w.Run(1.2f);
			Assert.Equal(2, sounds.Count(s => s == "Audio/Bow"));
			// A Native bowman needs no arrows and keeps its bow.
			(w, h, _) = Archer("Native", 6f);
			Assert.Equal(Terrain.MakeBlockValue(192, 0, 2), Assert.Single(w.Get<SubsystemProjectiles>().Projectiles).Value);
			Assert.Equal(191, C<ComponentInventory>(h).GetSlotValue(0));
			(w, h, _) = Archer("Player", 12f);
			w.Run(1f);
			Assert.Empty(w.Get<SubsystemProjectiles>().Projectiles);
			Assert.Equal(10, C<ComponentNPCInventory>(h).GetSlotCount(3));
			// Bolts taken out during the cooldown leave the crossbow nothing to fire when it ends.
			(w, h, _) = Archer("Player", 6f, "Hunter2", Terrain.MakeBlockValue(192, 0, 5), 2);
			w.Step();
			C<ComponentNPCInventory>(h).RemoveSlotItems(3, 1);
			w.Run(5f);
			Assert.Single(w.Get<SubsystemAudio>().Sounds, "Audio/CrossbowBoing");
		}

		[Fact]
		public void J14_HunterAttacksNearbyCreaturesButNotPlayersOrNpcs()
		{
			TestWorld w = new TestWorld();
			Entity h = Npc(w, "Hunter", 20.5f, 20.5f);
			w.PlayerBody.Position = new Vector3(18.5f, 64f, 20.5f);
			Npc(w, "Vagrant", 22.5f, 20.5f);
			Npc(w, "Goat", 28.5f, 20.5f);
			C<ComponentHerdBehavior>(Npc(w, "Goat", 22.5f, 22.5f)).HerdName = "Player";
			w.Step();
			Assert.Null(C<ComponentChaseBehavior>(h).m_target);
			Entity goat = Npc(w, "Goat", 20.5f, 26.5f);
			w.Step();
			Assert.Same(C<ComponentCreature>(goat), C<ComponentChaseBehavior>(h).m_target);
			// A vehicle and a corpse in range are not hunted.
			Npc(w, "Cannon", 22.5f, 22.5f);
			C<ComponentHealth>(Npc(w, "Goat", 18.5f, 22.5f)).Injure(1f, null, true);
			w.Step();
			Assert.Same(C<ComponentCreature>(goat), C<ComponentChaseBehavior>(h).m_target);
		}

		[Fact]
		public void J15_FarmerDigsTillsAndSeeksSoilAndDrops()
		{
			TestWorld w = new TestWorld();
			Entity f = Npc(w, "Farmer", 5.5f, 5.5f);
			// The sweep starts on the column at (-1, -1).
			w.Get<SubsystemTerrain>().ChangeCell(4, 64, 4, 261294);
			w.Step();
			Assert.Equal(0, Cell(w, 4, 64, 4));
			w.Step();
			Assert.Equal(168, Cell(w, 4, 63, 4));
			Assert.Equal(new Vector3(4.5f, 63f, 4.5f), C<ComponentPathfinding>(f).Destination);
			Entity h = Npc(w, "Hunter", 20.5f, 20.5f);
			Pickable arrow = w.Get<SubsystemPickables>().AddPickable(192, 1, new Vector3(25.5f, 64f, 20.5f));
			w.Step();
			Assert.Equal(arrow.Position, C<ComponentPathfinding>(h).Destination);
			// At negative coordinates the sweep and the search are around the cell the farmer stands
			// in, so cotton 7 cells away is out of reach.
			w.Get<SubsystemTerrain>().ChangeCell(1, 64, -6, 179404);
			f = Npc(w, "Farmer", -5.5f, -5.5f);
			w.Step();
			Assert.Equal(168, Cell(w, -7, 63, -7));
			Assert.Equal(new Vector3(-6.5f, 63f, -6.5f), C<ComponentPathfinding>(f).Destination);
		}

		[Fact]
		public void J15_FarmerSeeksRipeCropsOnGrassButNotOnSoil()
		{
			TestWorld w = new TestWorld();
			Entity f = Npc(w, "Farmer", 5.5f, 5.5f);
			// It tills (4, 63, 4) on its first step; the cotton is scanned after that soil.
			w.Get<SubsystemTerrain>().ChangeCell(9, 64, 5, 179404);
			w.Step();
			Assert.Equal(new Vector3(9.5f, 64f, 5.5f), C<ComponentPathfinding>(f).Destination);
			// On soil the cotton is passed over, and so is that soil, which has a crop on it.
			w.Get<SubsystemTerrain>().ChangeCell(9, 63, 5, 168);
			w.Step();
			Assert.Equal(new Vector3(4.5f, 63f, 4.5f), C<ComponentPathfinding>(f).Destination);
		}

		[Fact]
		public void J15_FarmerStopsSowingWhenItsSeedsAndAshRunOut()
		{
			TestWorld w = new TestWorld();
			// It stands on a 3x3 patch of soil, which its sweep covers in about 5 s.
			for (int x = 4; x <= 6; x++)
			{
				for (int z = 4; z <= 6; z++)
				{
					w.Get<SubsystemTerrain>().ChangeCell(x, 63, z, 168);
				}
			}
			ComponentNPCInventory inv = C<ComponentNPCInventory>(Npc(w, "Farmer", 5.5f, 5.5f, "Player"));
			inv.AddSlotItems(0, Terrain.MakeBlockValue(173, 0, 6), 1);
			inv.AddSlotItems(1, Terrain.MakeBlockValue(998, 0, 4), 1);
			w.Run(6f);
			Assert.Equal(0, inv.GetSlotCount(0));
			Assert.Equal(0, inv.GetSlotCount(1));
			int sown = 0, fertilised = 0;
			for (int x = 4; x <= 6; x++)
			{
				for (int z = 4; z <= 6; z++)
				{
					sown += Cell(w, x, 64, z) == 204 ? 1 : 0;
					fertilised += Cell(w, x, 63, z) != 168 ? 1 : 0;
				}
			}
			Assert.Equal(1, sown);
			Assert.Equal(1, fertilised);
		}

		[Fact]
		public void J15_PlayerCampFarmerSowsAndFertilisesWithItsItems()
		{
			TestWorld w = new TestWorld();
			ComponentNPCInventory inv = C<ComponentNPCInventory>(Npc(w, "Farmer", 5.5f, 5.5f, "Player"));
			inv.AddSlotItems(0, Terrain.MakeBlockValue(173, 0, 6), 3);
			inv.AddSlotItems(1, Terrain.MakeBlockValue(998, 0, 4), 2);
			// It tills the grass under the first column it sweeps, walks onto that soil (a sixteenth
			// lower, so its own height drops a cell) and sows and fertilises it.
			w.Run(5f);
			Assert.Equal(204, Cell(w, 4, 64, 4));
			Assert.Equal(Terrain.MakeBlockValue(168, 0, SoilBlock.SetNitrogen(0, 1)), Cell(w, 4, 63, 4));
			Assert.Equal(2, inv.GetSlotCount(0));
			Assert.Equal(1, inv.GetSlotCount(1));
		}

		[Fact]
		public void J16_NpcOpensADoorInFront()
		{
			TestWorld w = new TestWorld();
			SubsystemTerrain t = w.Get<SubsystemTerrain>();
			t.ChangeCell(5, 64, 3, 56);
			ComponentBody body = C<ComponentBody>(Npc(w, "Vagrant", 5.5f, 5.8f));
			// Nothing behind it: the door is ignored.
			w.Step();
			Assert.Equal(0f, body.Velocity.Z);
			t.ChangeCell(5, 64, 9, 3);
			w.Step();
			Assert.True(body.Velocity.Z < 0f);
			Assert.Equal(56, Cell(w, 5, 64, 3));
			for (int i = 0; i < 100 && Cell(w, 5, 64, 3) == 56; i++)
			{
				w.Step();
			}
			// It stays open while the NPC stands within 1 of it.
			for (int i = 0; i < 5; i++)
			{
				Assert.True(DoorBlock.GetOpen(Terrain.ExtractData(Cell(w, 5, 64, 3))));
				Assert.True(Vector3.Distance(body.Position, new Vector3(5.5f, 64.5f, 3.5f)) <= 1f);
				w.Step();
			}
		}

		[Fact]
		public void J17_DeadFarmerDropsOneSackAfterItsCorpseTime()
		{
			TestWorld w = new TestWorld();
			w.Get<SubsystemTerrain>().ChangeCell(4, 64, 4, 261294);
			C<ComponentHealth>(Npc(w, "Farmer", 5.5f, 5.5f)).Injure(1f, null, true);
			C<ComponentHealth>(Npc(w, "Vagrant", 10.5f, 5.5f)).Injure(1f, null, true);
			List<Pickable> pickables = w.Get<SubsystemPickables>().Pickables;
			w.Run(9.9f);
			Assert.Empty(pickables);
			// The corpse neither digs nor tills.
			Assert.Equal(261294, Cell(w, 4, 64, 4));
			Assert.Equal(8, Cell(w, 4, 63, 4));
			w.Run(3f);
			Pickable sack = Assert.Single(pickables);
			Assert.Equal(Terrain.MakeBlockValue(998, 0, 6), sack.Value);
			Assert.Equal(1, sack.Count);
		}

		[Fact]
		public void J18_PlayerCampNpcCollectsDropsAndLoadsThrowables()
		{
			TestWorld w = new TestWorld();
			Entity h = Npc(w, "Hunter", 20.5f, 20.5f, "Player");
			ComponentNPCInventory inv = C<ComponentNPCInventory>(h);
			ComponentInventory hand = C<ComponentInventory>(h);
			hand.RemoveSlotItems(0, 1);
			inv.AddSlotItems(2, 113, 3);
			inv.AddSlotItems(12, 3, 1);
			SubsystemPickables pickables = w.Get<SubsystemPickables>();
			Pickable near = pickables.AddPickable(2, 3, new Vector3(20.5f, 64f, 20.5f));
			Pickable far = pickables.AddPickable(2, 1, new Vector3(21.7f, 64f, 20.5f));
			// Nothing is loaded while the hand-off slot is taken.
			w.Step();
			Assert.Equal(0, hand.GetSlotCount(0));
			inv.RemoveSlotItems(12, 1);
			w.Step();
			Assert.Equal(113, hand.GetSlotValue(0));
			Assert.Equal(3, hand.GetSlotCount(0));
			Assert.Equal(0, inv.GetSlotCount(2));
			Assert.Equal(3, inv.SearchValueCount(2));
			Assert.True(near.ToRemove);
			Assert.NotNull(far.FlyToPosition);
		}
	}
}
