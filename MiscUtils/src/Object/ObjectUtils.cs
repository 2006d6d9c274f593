using System;
using System.IO;
using System.Xml.Serialization;

namespace MiscUtils.Object
{
    public static class ObjectUtils
    {
        /// <summary>
        /// Writes the object's public fields and properties as an XML document.
        /// </summary>
        public static string ObjectToXMLStr<T>(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads an object back from the text ObjectToXMLStr wrote.
        /// </summary>
        public static T ObjectFromXMLStr<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
