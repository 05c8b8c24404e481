/*
 * Writes a boolean as one element with lowercase text and reads it back, returning null for an
 * empty element. The element name and namespace come from settable properties, which must be
 * assigned before either call.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    public class BoolValueHandler : IXmlValueHandler
    {
        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            writer.WriteStartElement(ElementName, Namespace);
            // Boolean ToString gives "True" or "False", and lowering it gives the XML Schema
            // literals "true" and "false".
            writer.WriteString(value.ToString().ToLower());
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                return null;
            }

            reader.ReadStartElement();
            var strValue = reader.ReadString();
            reader.ReadEndElement();
            // bool.Parse accepts "true" or "false" in any case and throws FormatException on
            // anything else, for example "1".
            var value = strValue == null ? (bool?)null : bool.Parse(strValue);
            return value;
        }

        public string ElementName { get; set; }

        public string Namespace { get; set; }
    }
}
