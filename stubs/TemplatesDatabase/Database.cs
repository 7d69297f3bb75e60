// Stands in for the host game's templates database: named objects of a type, each an XML element
// whose child elements are the parts (subsystems or components), holding values as attributes.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Engine.Serialization;

namespace TemplatesDatabase
{
	public class DatabaseObjectType
	{
		public string Name;
	}

	public class DatabaseObject
	{
		public string Name;
		public DatabaseObjectType Type;
		public XElement Node;
	}

	public class Database
	{
		public Dictionary<string, DatabaseObject> DatabaseObjects = new Dictionary<string, DatabaseObject>();

		public DatabaseObject FindDatabaseObject(string name, DatabaseObjectType type, bool throwIfNotFound)
		{
			if (name != null && DatabaseObjects.TryGetValue(type.Name + ":" + name, out DatabaseObject databaseObject))
			{
				return databaseObject;
			}
			if (throwIfNotFound)
			{
				throw new InvalidOperationException($"Database object \"{name}\" of type {type.Name} not found.");
			}
			return null;
		}
	}

	public class ValuesDictionary : Dictionary<string, object>
	{
		public DatabaseObject DatabaseObject;

		/// <summary>
		/// Throws for a missing name. Text read from the database is converted to the asked type.
		/// </summary>
		public T GetValue<T>(string name)
		{
			if (!TryGetValue(name, out object value))
			{
				throw new KeyNotFoundException($"Value \"{name}\" not found.");
			}
			if (value is string text && typeof(T) != typeof(string))
			{
				value = this[name] = HumanReadableConverter.ConvertFromString(typeof(T), text);
			}
			return (T)value;
		}

		public T GetValue<T>(string name, T defaultValue) => ContainsKey(name) ? GetValue<T>(name) : defaultValue;

		public void SetValue<T>(string name, T value)
		{
			this[name] = value;
		}

		/// <summary>
		/// One sub-dictionary per part, keyed by the part's name, holding its attributes.
		/// </summary>
		public void PopulateFromDatabaseObject(DatabaseObject databaseObject)
		{
			DatabaseObject = databaseObject;
			foreach (XElement part in databaseObject.Node.Elements())
			{
				ValuesDictionary values = new ValuesDictionary();
				foreach (XAttribute attribute in part.Attributes())
				{
					if (attribute.Name != "Name")
					{
						values.SetValue(attribute.Name.LocalName, attribute.Value);
					}
				}
				foreach (XElement parameter in part.Elements("Parameter"))
				{
					values.SetValue(parameter.Attribute("Name").Value, parameter.Attribute("Value").Value);
				}
				SetValue(part.Attribute("Name").Value, values);
			}
		}
	}
}
