// Stands in for the host game's own part: it loads the content and the mod, makes a world from
// the "GameProject" template, adds the player, steps time and updates, draws, saves and loads.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	/// <summary>
	/// A saved world: the project's subsystem values and each entity's values.
	/// </summary>
	public class SavedWorld
	{
		public ValuesDictionary Project;
		public List<ValuesDictionary> Entities = new List<ValuesDictionary>();
	}

	public static class GameManager
	{
		private static bool m_initialized;

		public static void Initialize()
		{
			lock (typeof(GameManager))
			{
				if (!m_initialized)
				{
					Assembly.Load("Mod");
					DatabaseManager.Initialize();
					BlocksManager.Initialize();
					m_initialized = true;
				}
			}
		}

		/// <summary>
		/// Makes the world and generates the 3 x 3 chunks around the origin (cells -16 to 31).
		/// </summary>
		public static Project CreateWorld(WorldSettings worldSettings)
		{
			Initialize();
			ValuesDictionary values = Template("GameProject", DatabaseManager.GameDatabase.ProjectTemplateType);
			ValuesDictionary gameInfo = values.GetValue<ValuesDictionary>("GameInfo");
			gameInfo.SetValue("GameMode", worldSettings.GameMode);
			gameInfo.SetValue("TerrainGenerationMode", worldSettings.TerrainGenerationMode);
			gameInfo.SetValue("Seed", worldSettings.Seed);
			Project project = new Project(DatabaseManager.GameDatabase, values);
			GenerateChunks(project);
			return project;
		}

		private static ValuesDictionary Template(string name, TemplatesDatabase.DatabaseObjectType type)
		{
			ValuesDictionary values = new ValuesDictionary();
			values.PopulateFromDatabaseObject(DatabaseManager.GameDatabase.Database.FindDatabaseObject(name, type, true));
			return values;
		}

		private static void GenerateChunks(Project project)
		{
			SubsystemTerrain terrain = project.FindSubsystem<SubsystemTerrain>(true);
			for (int x = -1; x <= 1; x++)
			{
				for (int z = -1; z <= 1; z++)
				{
					terrain.GenerateChunk(x, z);
				}
			}
		}

		public static Entity AddEntity(Project project, string templateName, Vector3 position)
		{
			Entity entity = DatabaseManager.CreateEntity(project, templateName, true);
			entity.FindComponent<ComponentFrame>(true).Position = position;
			project.AddEntity(entity);
			return entity;
		}

		public static ComponentPlayer AddPlayer(Project project, Vector3 position) => AddEntity(project, "Player", position).FindComponent<ComponentPlayer>(true);

		/// <summary>
		/// One step: game time advances, every updateable is updated, then each player's modal
		/// widget.
		/// </summary>
		public static void Step(Project project, float dt = 0.05f)
		{
			project.FindSubsystem<SubsystemTime>(true).Step(dt);
			project.FindSubsystem<SubsystemUpdate>(true).Update(dt);
			foreach (ComponentPlayer player in project.FindSubsystem<SubsystemPlayers>(true).ComponentPlayers.ToList())
			{
				Widget.UpdateWidgetsHierarchy(player.ComponentGui.m_modalPanelContainerWidget);
			}
			Widget.FrameIndex++;
		}

		public static void Run(Project project, float seconds, float dt = 0.05f)
		{
			for (float t = 0f; t < seconds - dt / 2f; t += dt)
			{
				Step(project, dt);
			}
		}

		/// <summary>
		/// Draws every drawable component with the camera.
		/// </summary>
		public static void Draw(Project project, Camera camera)
		{
			foreach (IDrawable drawable in project.Entities.SelectMany(e => e.Components).OfType<IDrawable>().ToList())
			{
				foreach (int drawOrder in drawable.DrawOrders)
				{
					drawable.Draw(camera, drawOrder);
				}
			}
		}

		public static SavedWorld SaveWorld(Project project)
		{
			project.Save();
			return new SavedWorld { Project = Copy(project.ValuesDictionary), Entities = project.Entities.Select(e => Copy(e.ValuesDictionary)).ToList() };
		}

		/// <summary>
		/// Builds the world again: each saved value laid over the template's, the entities added,
		/// then the chunks generated with the saved cell changes.
		/// </summary>
		public static Project LoadWorld(SavedWorld savedWorld)
		{
			Initialize();
			Project project = new Project(DatabaseManager.GameDatabase, Overlay(Template("GameProject", DatabaseManager.GameDatabase.ProjectTemplateType), savedWorld.Project));
			foreach (ValuesDictionary saved in savedWorld.Entities)
			{
				project.AddEntity(project.CreateEntity(Overlay(Template(saved.DatabaseObject.Name, DatabaseManager.GameDatabase.EntityTemplateType), saved)));
			}
			GenerateChunks(project);
			return project;
		}

		private static ValuesDictionary Copy(ValuesDictionary values) => Overlay(new ValuesDictionary { DatabaseObject = values.DatabaseObject }, values);

		private static ValuesDictionary Overlay(ValuesDictionary target, ValuesDictionary source)
		{
			foreach (KeyValuePair<string, object> item in source)
			{
				if (item.Value is ValuesDictionary inner)
				{
					if (!(target.TryGetValue(item.Key, out object existing) && existing is ValuesDictionary part))
					{
						target[item.Key] = part = new ValuesDictionary();
					}
					Overlay(part, inner);
				}
				else
				{
					target[item.Key] = item.Value;
				}
			}
			return target;
		}
	}
}
