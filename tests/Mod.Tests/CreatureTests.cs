/*
 * Drives creature behaviour through a TestWorld: bones dropped after death, egg laying, feeding
 * and breeding, cutting with a held item, and floating labels. Tests advance time with world.Run,
 * world.Step or GameManager.Run and then inspect pickables, entities or component fields.
 * Pickables totals the dropped items of one value. Middle gives an aim point at half the body's
 * height, so rays from the player hit the creature's box.
 */
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class CreatureTests
	{
		/// <summary>
		/// Sums counts rather than pickables, so a single stack of 3 counts as 3.
		/// </summary>
		private static int Pickables(TestWorld world, int value) => world.Get<SubsystemPickables>().Pickables.Where(p => p.Value == value).Sum(p => p.Count);

		private static Vector3 Middle(Entity entity)
		{
			ComponentBody body = entity.FindComponent<ComponentBody>();
			// Position is the base of the body; adding half of BoxSize.Y aims at the centre of the
			// box.
			return body.Position + new Vector3(0f, body.BoxSize.Y / 2f, 0f);
		}

		[Fact]
		public void J28_DeadCreatureDropsBonesOnceItsCorpseIsGone()
		{
			TestWorld world = new TestWorld();
			Entity goat = world.Add("Goat", new Vector3(0.5f, 64f, -3f));
			goat.FindComponent<ComponentBody>().Mass = 100f;
			goat.FindComponent<ComponentHealth>().Injure(1f, null, true);
			int bone = Terrain.MakeBlockValue(999, 0, 1);
			world.Run(9.9f);
			// Nothing has dropped 9.9 s after the death.
			Assert.Equal(0, Pickables(world, bone));
			world.Run(0.2f);
			int bones = Pickables(world, bone);
			// At 10.1 s two or three bones have dropped, so the drop happens in that last 0.2 s
			// window.
			Assert.InRange(bones, 2, 3);
			// They are scattered around the corpse, not dropped at its position.
			Assert.DoesNotContain(world.Get<SubsystemPickables>().Pickables, p => p.Position == goat.FindComponent<ComponentBody>().Position);
			world.Run(5f);
			// Five more seconds add none, so the drop happens only once.
			Assert.Equal(bones, Pickables(world, bone));
		}

		[Fact]
		public void J29_PheasantLaysAnEggEveryRegenerationTime()
		{
			TestWorld world = new TestWorld();
			world.Add("Pheasant", new Vector3(0.5f, 64f, -3f));
			// After 599 s in quarter-second steps there is no egg yet. One more second (600 s in
			// all) gives the first egg, and 600 s more gives the second.
			GameManager.Run(world.Project, 599f, 0.25f);
			Assert.Equal(0, Pickables(world, 1006));
			GameManager.Run(world.Project, 1f, 0.25f);
			Assert.Equal(1, Pickables(world, 1006));
			GameManager.Run(world.Project, 600f, 0.25f);
			Assert.Equal(2, Pickables(world, 1006));
		}

		[Fact]
		public void J30_FedPheasantsMeetAndHaveACub()
		{
			TestWorld world = new TestWorld();
			Entity[] pheasants = { world.Add("Pheasant", new Vector3(0.5f, 64f, -2f)), world.Add("Pheasant", new Vector3(2.5f, 64f, -2f)) };
			ComponentReproduceBehavior[] states = pheasants.Select(p => p.FindComponent<ComponentReproduceBehavior>()).ToArray();
			world.Step();
			// Four of 999 are held; each feeding uses one, which leaves 2.
			world.Hold(999, 4);
			Assert.True(world.Miner.Use(world.RayTo(Middle(pheasants[0]))));
			Assert.True(world.Miner.Use(world.RayTo(Middle(pheasants[1]))));
			Assert.Equal(2, world.Count(999));
			// Feeding sets each pheasant's duration to 10.
			Assert.Equal(new[] { 10f, 10f }, states.Select(s => s.duration));
			world.Run(2f);
			// Within 2 s the pair has moved to less than 1 unit apart, but no cub exists yet.
			Assert.True(Vector3.Distance(Middle(pheasants[0]), Middle(pheasants[1])) < 1f);
			Assert.DoesNotContain(world.Project.Entities, e => e.ValuesDictionary.DatabaseObject.Name == "Pheasant_Cub");
			world.Run(8f);
			// By 10 s exactly one cub has appeared near the parents, and both durations are back
			// to 0.
			Entity cub = Assert.Single(world.Project.Entities, e => e.ValuesDictionary.DatabaseObject.Name == "Pheasant_Cub");
			Assert.True(Vector3.Distance(Middle(pheasants[0]), Middle(cub)) < 2.5f);
			Assert.Equal(new[] { 0f, 0f }, states.Select(s => s.duration));
			// Damage while a fed pair waits side by side ends the breeding state of both, with no cub.
			world = new TestWorld();
			// A new world, with the pair placed 1 unit apart instead of 2.
			pheasants = new[] { world.Add("Pheasant", new Vector3(0.5f, 64f, -2f)), world.Add("Pheasant", new Vector3(1.5f, 64f, -2f)) };
			states = pheasants.Select(p => p.FindComponent<ComponentReproduceBehavior>()).ToArray();
			world.Step();
			world.Hold(999, 2);
			Assert.True(world.Miner.Use(world.RayTo(Middle(pheasants[0]))));
			Assert.True(world.Miner.Use(world.RayTo(Middle(pheasants[1]))));
			world.Run(1f);
			pheasants[0].FindComponent<ComponentHealth>().Injure(0.1f, null, false);
			world.Step();
			// A single step after injuring one pheasant clears the durations of both.
			Assert.Equal(new[] { 0f, 0f }, states.Select(s => s.duration));
			Assert.DoesNotContain(world.Project.Entities, e => e.ValuesDictionary.DatabaseObject.Name == "Pheasant_Cub");
		}

		[Fact]
		public void J30_FedCreatureNearAVehicleStaysInBreedingState()
		{
			TestWorld world = new TestWorld();
			Entity pheasant = world.Add("Pheasant", new Vector3(0.5f, 64f, -2f));
			// A cannon entity 3 units from the pheasant.
			world.Add("Cannon", new Vector3(3.5f, 64f, -2f));
			world.Step();
			world.Hold(999, 1);
			Assert.True(world.Miner.Use(world.RayTo(Middle(pheasant))));
			world.Run(1f);
			// After 1 s the duration has fallen from 10 by about 1, so it keeps counting down
			// instead of being cleared.
			Assert.InRange(pheasant.FindComponent<ComponentReproduceBehavior>().duration, 8.5f, 9.5f);
		}

		[Fact]
		public void J31_CutterCutsAGoatOncePerRegrowth()
		{
			TestWorld world = new TestWorld();
			Entity goat = world.Add("Goat", new Vector3(0.5f, 64f, -2f));
			ComponentCreatureModel model = goat.FindComponent<ComponentCreatureModel>();
			world.Step();
			// The goat starts with the Goat_Fed texture.
			Assert.Equal("Textures/Creatures/Goat_Fed", model.TextureOverride.Name);
			world.Hold(997, 1);
			// Using the held 997 on the goat drops one 998 and switches the texture to Goat_Fed2.
			Assert.True(world.Miner.Use(world.RayTo(Middle(goat))));
			world.Step();
			Assert.Equal(1, Pickables(world, 998));
			Assert.Equal("Textures/Creatures/Goat_Fed2", model.TextureOverride.Name);
			// A second use fails at once and still fails after 290 s.
			Assert.False(world.Miner.Use(world.RayTo(Middle(goat))));
			GameManager.Run(world.Project, 290f, 0.25f);
			Assert.False(world.Miner.Use(world.RayTo(Middle(goat))));
			Assert.Equal("Textures/Creatures/Goat_Fed2", model.TextureOverride.Name);
			GameManager.Run(world.Project, 10f, 0.25f);
			// By about 300 s the texture is back, and the next use drops a second 998.
			Assert.Equal("Textures/Creatures/Goat_Fed", model.TextureOverride.Name);
			Assert.True(world.Miner.Use(world.RayTo(Middle(goat))));
			Assert.Equal(2, Pickables(world, 998));
		}

		[Fact]
		public void J32_CreatureLabelShowsNameHpAndDanger()
		{
			TestWorld world = new TestWorld();
			Entity hunter = world.Add("Hunter", new Vector3(-1f, 64f, -2.5f));
			Entity pheasant = world.Add("Pheasant", new Vector3(2f, 64f, -2.5f));
			world.Add("Goat", new Vector3(0.5f, 64f, 3f));
			// Moving the pheasant to the Player herd changes its label colour.
			pheasant.FindComponent<ComponentHerdBehavior>().HerdName = "Player";
			hunter.FindComponent<ComponentHealth>().Injure(0.5f, null, false);
			world.Step();
			// Labels are queued into the renderer's font batches during Draw, so a draw is needed
			// before they are read.
			GameManager.Draw(world.Project, world.Player.GameWidget.ActiveCamera);
			// The goat behind the camera gets no label.
			Assert.Equal(new[] { "猎人[HP:10] 255,0,0,255", "野鸡[HP:3] 135,255,99,255" }, world.Get<SubsystemModelsRenderer>().PrimitivesRenderer.FontBatches.Values.SelectMany(b => b.Texts).Select(t => t.Text + " " + t.Color));
		}
	}
}
