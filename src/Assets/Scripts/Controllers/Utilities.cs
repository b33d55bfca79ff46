/*
 * Wraps XmlSerializer for the program's XML. The two readers catch every exception, log a warning
 * and return default(T), which is null for the classes read here, so callers check for null rather
 * than catch. The two writers let exceptions through.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace PelteTo
{
	// XML to and from strings and files, through XmlSerializer
	public static class Utilities
	{
		public static string Serialize<T>(T obj)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, obj);
				// The text begins with an XML declaration naming utf-16, which is the
				// StringWriter's encoding.
				return writer.ToString();
			}
		}

		public static T Deserialize<T>(string xml)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				using (StringReader reader = new StringReader(xml))
				{
					return (T)serializer.Deserialize(reader);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Could not deserialize " + typeof(T).Name + ": " + e.Message);
				return default(T);
			}
		}

		public static void SerializeToFile<T>(T obj, string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StreamWriter writer = new StreamWriter(path))
			{
				// The StreamWriter creates or overwrites the file at path, and a missing folder
				// throws, which is why callers create the folder first.
				serializer.Serialize(writer, obj);
			}
		}

		public static T DeserializeFromFile<T>(string path)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				using (StreamReader reader = new StreamReader(path))
				{
					return (T)serializer.Deserialize(reader);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Could not read " + path + ": " + e.Message);
				return default(T);
			}
		}
	}
}
