/*
 * Deserializes an object of one type from an XML string, sharing one serializer for each type.
 */
using System.IO;
using System.Xml.Serialization;

namespace Oblatix.CyveTor.Shared.Xml
{
    public class MemoryXmlSerializer<T> where T : class
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));

        /// <summary>The object an XML text holds; null for no text.</summary>
        public T Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            // A leading byte order mark character, which text read from a file may keep, is
            // removed before parsing.
            using (var reader = new StringReader(xml.TrimStart('\ufeff')))
            {
                return (T)Serializer.Deserialize(reader);
            }
        }
    }
}
