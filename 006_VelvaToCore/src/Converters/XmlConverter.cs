/*
 * Turns an XML string into a T, building a fresh XmlSerializer on each call.
 */
using System.IO;
using System.Xml.Serialization;

namespace VelvaTo.Core.Converters
{
    public static class XmlConverter
    {
        /// <summary>
        /// Reads a T from XML (XmlSerializer).
        /// </summary>
        public static T DeserializeXml<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // XML that does not fit T makes Deserialize throw InvalidOperationException.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
