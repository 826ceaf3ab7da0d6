using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Writes the annotations of a collection to XML and reads them back.
    /// </summary>
    internal static class AnnotationSerializer
    {
        /// <summary>
        /// Writes each annotation with its own WriteXml inside one root element.
        /// </summary>
        /// <returns>A stream positioned at the start of the XML.</returns>
        internal static MemoryStream Save(AnnotationCollection collection)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("Annotations");
                for (int i = 0; i < collection.Count; i++)
                    collection[i].WriteXml(writer);
                writer.WriteEndElement();
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Creates each annotation again from its wrapper element (the type's name, assembly and
        /// namespace written by WriteXml) and adds it to the collection. XML other than the root
        /// element written by Save (such as an ordinary XMP packet) gives no annotations.
        /// </summary>
        internal static void Load(Stream stream, AnnotationCollection collection)
        {
            using (XmlReader reader = XmlReader.Create(stream))
            {
                reader.MoveToContent();
                if (reader.Name != "Annotations")
                    return;
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.Depth != 1)
                        continue;
                    Type type = Type.GetType(reader.GetAttribute("AnnotationDLLNameSpace") + "." + reader.Name + ", "
                        + reader.GetAttribute("AnnotationDLLName"), true);
                    AnnotationBase annotation = (AnnotationBase)Activator.CreateInstance(type);
                    // Set before reading, so a ruler works its length out at the image's resolution.
                    annotation._gridSize = collection.resolution;
                    annotation.ReadXml(reader);
                    collection.Add(annotation);
                }
            }
        }
    }
}
