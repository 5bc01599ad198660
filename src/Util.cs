using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Hashes for RAD's guarded values, and decoding of the public data bytes that friends carry.
/// </summary>
public static class Util {

	/// <summary>
	/// MD5 of the text, as clsMd5 writes it ("XX-XX-...").
	/// </summary>
	public static string GetHash(string text) {
		return new clsMd5().Encrypt(text);
	}

	public static bool VerifyHash(string text, string hash) {
		return GetHash(text) == hash;
	}

	/// <summary>
	/// The bytes are the UTF-8 text of an object's XML as ESXMLSerializer writes it (a RADP, e.g.
	/// "&lt;RADP&gt;&lt;data&gt;21&lt;/data&gt;&lt;/RADP&gt;"); the root element names the game type. Bytes that are not
	/// such XML throw.
	/// </summary>
	public static object ByteArrayToObject(byte[] bytes) {
		using (XmlReader reader = XmlReader.Create(new StringReader(Encoding.UTF8.GetString(bytes)))) {
			reader.MoveToContent();
			Type type = Type.GetType(reader.LocalName, true);
			return new XmlSerializer(type).Deserialize(reader);
		}
	}
}
