/*
 * Lets a Dictionary pass through XmlSerializer. WriteXml writes each entry as an item element
 * holding a key element and a value element, each filled by an XmlSerializer for TKey or TValue,
 * and ReadXml reads that same shape back.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

[XmlRoot("dictionary")]
[Serializable]
public class SerializableDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, IXmlSerializable
{
    public System.Xml.Schema.XmlSchema GetSchema()
    {
        return (null);
    }

    public void ReadXml(XmlReader reader)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // An empty wrapper such as <dictionary/> has no end tag, so after Read moves past it the
        // method must return before the loop and the final ReadEndElement.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
            return;

        while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
        {
            reader.ReadStartElement("item");

            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();

            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();

            // Entries are added to whatever the dictionary already holds; a key read twice makes
            // Add throw ArgumentException.
            this.Add(key, value);

            reader.ReadEndElement();
            // Skips whitespace between items so the loop test sees the next item or the wrapper's
            // end tag.
            reader.MoveToContent();

        }
        reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        foreach (TKey key in this.Keys)
        {
            writer.WriteStartElement("item");

            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();

            writer.WriteStartElement("value");
            TValue value = this[key];
            valueSerializer.Serialize(writer, value);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
