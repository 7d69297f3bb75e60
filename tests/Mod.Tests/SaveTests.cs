/*
 * Builds a world, puts mod state into several entities and subsystems, saves it with
 * GameManager.SaveWorld and loads the result, then checks that each value comes back unchanged.
 */
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using TemplatesDatabase;
using Xunit;

namespace Mod.Tests
{
	public class SaveTests
	{
		/// <summary>
		/// Single throws unless exactly one entity has the template name, so each template is added
		/// once in the test.
		/// </summary>
		private static T Find<T>(Project project, string template) where T : class => project.Entities.Single(e => e.ValuesDictionary.DatabaseObject.Name == template).FindComponent<T>(true);

		[Fact]
		public void J33_SaveAndLoadKeepTheModsState()
		{
			TestWorld world = new TestWorld();
			// The Dryer entity looked up next must exist after this cell change, as Find allows
			// only one.
			world.Get<Game.SubsystemTerrain>().ChangeCell(3, 64, -3, 994);
			ComponentDryer dryer = Find<ComponentDryer>(world.Project, "Dryer");
			dryer.m_slots[0].Value = Terrain.MakeBlockValue(998, 0, 2);
			dryer.m_slots[0].Count = 2;
			world.Add("WanderingMerchant", new Vector3(5.5f, 64f, 5.5f));
			world.Add("Pheasant", new Vector3(-5.5f, 64f, 5.5f));
			world.Add("Goat", new Vector3(0.5f, 64f, -1.5f));
			world.Add("Vagrant", new Vector3(5.5f, 64f, -5.5f));
			Find<ComponentIntelligent>(world.Project, "Vagrant").camp = "Player";
			world.Get<SubsystemStrawBlockBehavior>().SowMode = 2;
			world.Hold(997, 1);
			Assert.True(world.Miner.Use(world.RayTo(new Vector3(0.5f, 64.5f, -1.5f))));
			world.Run(2f);
			Find<ComponentMerchant>(world.Project, "WanderingMerchant").times = 3;
			float progress = dryer.progress;
			// Two seconds of running leave the dryer's progress between 0.05 and 0.15; it is then
			// compared exactly after the round trip.
			Assert.InRange(progress, 0.05f, 0.15f);

			Project loaded = GameManager.LoadWorld(GameManager.SaveWorld(world.Project));
			Assert.Equal(progress, Find<ComponentDryer>(loaded, "Dryer").progress);
			Assert.Equal(3, Find<ComponentMerchant>(loaded, "WanderingMerchant").times);
			// The goat was used on with item 997 before saving, and CanCut stays false after
			// loading.
			Assert.False(Find<ComponentWoolReg>(loaded, "Goat").CanCut);
			Assert.Equal("Player", Find<ComponentIntelligent>(loaded, "Vagrant").camp);
			Assert.Equal(2, loaded.FindSubsystem<SubsystemStrawBlockBehavior>(true).SowMode);
			// The pheasant's laying timer (private) is 2 s on when saved, and so when the loaded
			// world is saved again.
			ValuesDictionary lay = GameManager.SaveWorld(loaded).Entities.Single(e => e.DatabaseObject.Name == "Pheasant").GetValue<ValuesDictionary>("LayPickables");
			Assert.Equal(2f, lay.GetValue<float>("LastTime"), 3);
		}
	}
}
