using System;
using System.IO;
using System.Xml.Serialization;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer
{
    /// <summary>
    /// XML round trip for entities and DTOs (their ToXML and LoadXML); members marked XmlIgnore are left out.
    /// Text that is not the asked type reads back as null (default).
    /// </summary>
    public static class Serializer
    {
        private static XmlSerializer For(Type type, string rootName)
        {
            return rootName == null ? new XmlSerializer(type) : new XmlSerializer(type, new XmlRootAttribute(rootName));
        }

        public static string SerializeResponse(object obj, Type type, string rootName = null)
        {
            using (var writer = new StringWriter())
            {
                For(type, rootName).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeserializeResponse<T>(string xml, string rootName = null)
        {
            try
            {
                using (var reader = new StringReader(xml))
                    return (T)For(typeof(T), rootName).Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }
    }
}
