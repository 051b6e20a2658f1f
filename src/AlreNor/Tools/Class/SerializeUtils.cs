/*
 * Converts objects to and from XML strings with XmlSerializer. Deserializing returns null instead
 * of throwing when the text cannot be read.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace AlreNor.Tools.Class
{
    public static class SerializeUtils {
        public static string XmlSerialize<T>(this T obj) where T : class, new() {
            if (obj == null)
                throw new System.ArgumentNullException("obj");

            // StringWriter reports UTF-16, so the XML declaration in the result names that
            // encoding.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter()) {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T XmlDeserialize<T>(this string xml)
                where T : class, new() {
            if (xml == null)
                throw new System.ArgumentNullException("xml");

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml)) {
                try {
                    // DTDs are skipped and no resolver is set, so the reader does not fetch
                    // external entities or references.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                        return (T) serializer.Deserialize(xmlReader);
                } catch {
                    return default(T);
                } 
            }
        }
    }
}
