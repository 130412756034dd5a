using System;
using System.IO;
using System.Xml.Serialization;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer
{
    /// <summary>
    /// XML round trip for entities and DTOs (their ToXML and LoadXML); members marked XmlIgnore are left out.
    /// </summary>
    public static class Serializer
    {
        public static string SerializeResponse(object obj, Type type)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(type).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeserializeResponse<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
