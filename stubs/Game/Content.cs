// Stands in for the host game's content and database managers. Content is looked up in the mod's
// folder, then the host's; the database is the host's file with the mod's laid over it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Engine.Graphics;
using Engine.Media;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public static class ContentManager
	{
		public static string ModContentPath = Path.Combine(AppContext.BaseDirectory, "Content");

		public static string HostContentPath = Path.Combine(AppContext.BaseDirectory, "HostContent");

		private static Dictionary<string, object> m_cache = new Dictionary<string, object>();

		/// <summary>
		/// Throws when no file of that name is in either folder.
		/// </summary>
		public static T Get<T>(string name)
		{
			lock (m_cache)
			{
				if (!m_cache.TryGetValue(name, out object content))
				{
					string path = FindFile(ModContentPath, name) ?? FindFile(HostContentPath, name) ?? throw new FileNotFoundException("Content not found: " + name);
					content = m_cache[name] = Read(typeof(T), path, name);
				}
				return (T)content;
			}
		}

		public static void Dispose(string name)
		{
			lock (m_cache)
			{
				m_cache.Remove(name);
			}
		}

		public static string FindFile(string root, string name)
		{
			string directory = Path.GetDirectoryName(Path.Combine(root, name));
			return Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(name) + ".*").FirstOrDefault() : null;
		}

		private static object Read(Type type, string path, string name)
		{
			if (type == typeof(XElement))
			{
				return XElement.Load(path);
			}
			if (type == typeof(string))
			{
				return File.ReadAllText(path);
			}
			if (type == typeof(Model))
			{
				return new Model(XElement.Load(path));
			}
			if (type == typeof(Texture2D))
			{
				return new Texture2D { Name = name };
			}
			if (type == typeof(BitmapFont))
			{
				return new BitmapFont { Name = name };
			}
			throw new InvalidOperationException("Unsupported content type: " + type.Name);
		}
	}

	public static class DatabaseManager
	{
		public static GameDatabase GameDatabase;

		/// <summary>
		/// A mod object named like a host object lays its parts over the host's: a part of the same
		/// name keeps its place and takes the mod's attributes, a new part is added at the end.
		/// </summary>
		public static void Initialize()
		{
			GameDatabase = new GameDatabase();
			foreach (string root in new[] { ContentManager.HostContentPath, ContentManager.ModContentPath })
			{
				string path = ContentManager.FindFile(root, "Database");
				if (path == null)
				{
					continue;
				}
				foreach (XElement node in XElement.Load(path).Elements())
				{
					DatabaseObjectType type = node.Name == "ProjectTemplate" ? GameDatabase.ProjectTemplateType : GameDatabase.EntityTemplateType;
					string name = node.Attribute("Name").Value;
					DatabaseObject existing = GameDatabase.Database.FindDatabaseObject(name, type, false);
					if (existing == null)
					{
						GameDatabase.Database.DatabaseObjects[type.Name + ":" + name] = new DatabaseObject { Name = name, Type = type, Node = new XElement(node) };
						continue;
					}
					foreach (XElement part in node.Elements())
					{
						XElement old = existing.Node.Elements().FirstOrDefault(e => e.Attribute("Name").Value == part.Attribute("Name").Value);
						if (old == null)
						{
							existing.Node.Add(new XElement(part));
						}
						else
						{
							foreach (XAttribute attribute in part.Attributes())
							{
								old.SetAttributeValue(attribute.Name, attribute.Value);
							}
						}
					}
				}
			}
		}

		public static Entity CreateEntity(Project project, string entityTemplateName, bool throwIfNotFound)
		{
			DatabaseObject databaseObject = project.GameDatabase.Database.FindDatabaseObject(entityTemplateName, project.GameDatabase.EntityTemplateType, throwIfNotFound);
			if (databaseObject == null)
			{
				return null;
			}
			ValuesDictionary valuesDictionary = new ValuesDictionary();
			valuesDictionary.PopulateFromDatabaseObject(databaseObject);
			return project.CreateEntity(valuesDictionary);
		}
	}
}
