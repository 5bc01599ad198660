using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer over Easy Save files: a save file holds the XML text of one object. Deserialize2 parses
/// XML text already in hand, such as a TextAsset's.
/// </summary>
public static class ESXMLSerializer {

	public static void Serialize<T>(string fileName, T obj) {
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using (StringWriter writer = new StringWriter()) {
			serializer.Serialize(writer, obj);
			ES2.Save(writer.ToString(), LocalSaveConfig.GetSavePath(fileName), LocalSaveConfig.ES2Config);
		}
	}

	/// <summary>
	/// Returns null (default) when the file's text is not the XML of a T, e.g. a modified file; callers
	/// check that the file exists first.
	/// </summary>
	public static T Deserialize<T>(string fileName) {
		string xmlText = ES2.Load<string>(LocalSaveConfig.GetSavePath(fileName), LocalSaveConfig.ES2Config);
		try {
			return Deserialize2<T>(xmlText);
		}
		catch (InvalidOperationException) {
			return default(T);
		}
	}

	public static T Deserialize2<T>(string xmlText) {
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using (StringReader reader = new StringReader(xmlText)) {
			return (T)serializer.Deserialize(reader);
		}
	}
}
