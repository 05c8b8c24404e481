using System;
using System.IO;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// Writes a setting's payload as XML and names its type as the serializer, so the payload can be read back
    /// without knowing its type beforehand.
    /// </summary>
    public static class PayloadSerialization
    {
        public static string SerializeToXml(object data, out string payloadSerializer)
        {
            var type = data.GetType();
            payloadSerializer = type.AssemblyQualifiedName;
            using (var writer = new StringWriter())
            {
                new XmlSerializer(type).Serialize(writer, data);
                return writer.ToString();
            }
        }

        public static object DeserializeFromXml(string payloadData, string payloadSerializer)
        {
            var type = Type.GetType(payloadSerializer, true);
            using (var reader = new StringReader(payloadData))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        public static T DeserializeFromXml<T>(string payloadData, string payloadSerializer)
        {
            return (T)DeserializeFromXml(payloadData, payloadSerializer);
        }
    }
}
