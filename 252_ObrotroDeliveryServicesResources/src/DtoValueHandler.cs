/*
 * Wraps an XmlSerializer for T whose root element is renamed to the configured element name and
 * namespace, so one nested object is written and read as a single child element. Reading an empty
 * element consumes it and yields default(T) without calling the serializer.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    /// <summary>
    /// A handler for a Dto subelement of a primitive type.
    /// </summary>
    public class DtoValueHandler<T> : IXmlValueHandler
    {
        private readonly XmlSerializer serializer;

        public string Namespace { get; private set; }

        public string ElementName { get; private set; }

        public DtoValueHandler(string nameSpace, string elementName)
        {
            this.Namespace = nameSpace;
            this.ElementName = elementName;
            var root = new XmlRootAttribute(ElementName);

            // The XmlRootAttribute and default namespace make the serializer emit and expect
            // ElementName in Namespace instead of the type's own root name.
            serializer = new XmlSerializer(typeof (T), null, new Type[0], root, Namespace);
        }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            serializer.Serialize(writer, value, namespaces);
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            if(reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                return default(T);
            }

            // Deserialize consumes the whole element, including its end tag, and leaves the reader
            // on the node that follows.
            return serializer.Deserialize(reader);
        }
    }
}
