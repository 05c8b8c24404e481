/*
 * Writes a string as one text element and reads it back; the element name and namespace are
 * settable properties to assign before use. Unlike the bool handler, an empty element reads as
 * string.Empty, never null.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    /// <summary>
    /// A handler for a primitive type.
    /// </summary>
    public class StringValueHandler : IXmlValueHandler
    {
        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            writer.WriteStartElement(ElementName, Namespace);
            // A null value writes an element with no content, which reads back as string.Empty.
            writer.WriteString((string)value);
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            string strValue;
            if (reader.IsEmptyElement)
            {
                strValue = string.Empty;
                reader.ReadStartElement();
            }
            else
            {
                reader.ReadStartElement();
                strValue = reader.ReadString();
                reader.ReadEndElement();
            }

            return strValue;
        }

        public string ElementName { get; set; }

        public string Namespace { get; set; }
    }
}
