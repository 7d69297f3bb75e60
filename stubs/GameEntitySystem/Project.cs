// Stands in for the host game's entity system: a project holds subsystems and entities, and an
// entity holds components, each made from its template part's Class and loaded with its values.
using System;
using System.Collections.Generic;
using System.Linq;
using TemplatesDatabase;

namespace GameEntitySystem
{
	public class IdToEntityMap
	{
	}

	public class EntityToIdMap
	{
	}

	public class GameDatabase
	{
		public Database Database = new Database();
		public DatabaseObjectType ProjectTemplateType = new DatabaseObjectType { Name = "ProjectTemplate" };
		public DatabaseObjectType EntityTemplateType = new DatabaseObjectType { Name = "EntityTemplate" };
	}

	public abstract class Subsystem
	{
		public Project Project { get; internal set; }

		internal ValuesDictionary m_valuesDictionary;

		public virtual void Load(ValuesDictionary valuesDictionary)
		{
		}

		public virtual void Save(ValuesDictionary valuesDictionary)
		{
		}

		public virtual void OnEntityAdded(Entity entity)
		{
		}

		public virtual void OnEntityRemoved(Entity entity)
		{
		}
	}

	public abstract class Component
	{
		public Entity Entity { get; internal set; }

		public Project Project => Entity.Project;

		public bool IsAddedToProject => Entity.IsAddedToProject;

		internal ValuesDictionary m_valuesDictionary;

		public virtual void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
		{
		}

		public virtual void Save(ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
		{
		}
	}

	public class Entity
	{
		public Project Project { get; }

		public ValuesDictionary ValuesDictionary { get; }

		public List<Component> Components = new List<Component>();

		public bool IsAddedToProject { get; internal set; }

		public Entity(Project project, ValuesDictionary valuesDictionary)
		{
			Project = project;
			ValuesDictionary = valuesDictionary;
		}

		public T FindComponent<T>(bool throwOnError = false) where T : class
		{
			T component = Components.OfType<T>().FirstOrDefault();
			if (component == null && throwOnError)
			{
				throw new InvalidOperationException($"Component {typeof(T).Name} not found.");
			}
			return component;
		}

		public IEnumerable<T> FindComponents<T>() where T : class => Components.OfType<T>().ToList();

		/// <summary>
		/// Saves each component into its own part of the entity's values.
		/// </summary>
		public void Save()
		{
			foreach (Component component in Components)
			{
				component.Save(component.m_valuesDictionary, new EntityToIdMap());
			}
		}
	}

	public class Project
	{
		public GameDatabase GameDatabase { get; }

		public ValuesDictionary ValuesDictionary { get; }

		public List<Subsystem> Subsystems = new List<Subsystem>();

		public List<Entity> Entities = new List<Entity>();

		public Dictionary<string, Subsystem> SubsystemsByName = new Dictionary<string, Subsystem>();

		/// <summary>
		/// Makes every subsystem first, then loads each in the template's order.
		/// </summary>
		public Project(GameDatabase gameDatabase, ValuesDictionary valuesDictionary)
		{
			GameDatabase = gameDatabase;
			ValuesDictionary = valuesDictionary;
			foreach (KeyValuePair<string, object> part in valuesDictionary)
			{
				ValuesDictionary values = (ValuesDictionary)part.Value;
				Subsystem subsystem = (Subsystem)Activator.CreateInstance(FindType(values.GetValue<string>("Class")));
				subsystem.Project = this;
				subsystem.m_valuesDictionary = values;
				Subsystems.Add(subsystem);
				SubsystemsByName[part.Key] = subsystem;
			}
			foreach (Subsystem subsystem in Subsystems)
			{
				subsystem.Load(subsystem.m_valuesDictionary);
			}
		}

		public static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? throw new InvalidOperationException("Type not found: " + name);
		}

		public T FindSubsystem<T>(bool throwOnError = false) where T : class
		{
			T subsystem = Subsystems.OfType<T>().FirstOrDefault();
			if (subsystem == null && throwOnError)
			{
				throw new InvalidOperationException($"Subsystem {typeof(T).Name} not found.");
			}
			return subsystem;
		}

		public Entity CreateEntity(ValuesDictionary valuesDictionary)
		{
			Entity entity = new Entity(this, valuesDictionary);
			foreach (KeyValuePair<string, object> part in valuesDictionary)
			{
				if (part.Value is ValuesDictionary values && values.ContainsKey("Class"))
				{
					Component component = (Component)Activator.CreateInstance(FindType(values.GetValue<string>("Class")));
					component.Entity = entity;
					component.m_valuesDictionary = values;
					entity.Components.Add(component);
				}
			}
			foreach (Component component in entity.Components)
			{
				component.Load(component.m_valuesDictionary, new IdToEntityMap());
			}
			return entity;
		}

		public void AddEntity(Entity entity)
		{
			Entities.Add(entity);
			entity.IsAddedToProject = true;
			foreach (Subsystem subsystem in Subsystems)
			{
				subsystem.OnEntityAdded(entity);
			}
		}

		/// <summary>
		/// In this stub disposeEntity is ignored; in the entity system a true value also disposes
		/// the entity once it is removed.
		/// </summary>
		public void RemoveEntity(Entity entity, bool disposeEntity)
		{
			Entities.Remove(entity);
			entity.IsAddedToProject = false;
			foreach (Subsystem subsystem in Subsystems)
			{
				subsystem.OnEntityRemoved(entity);
			}
		}

		/// <summary>
		/// Saves each subsystem and entity into its own values.
		/// </summary>
		public void Save()
		{
			foreach (Subsystem subsystem in Subsystems)
			{
				subsystem.Save(subsystem.m_valuesDictionary);
			}
			foreach (Entity entity in Entities)
			{
				entity.Save();
			}
		}
	}
}
