/*
 * Reads and writes a list of T as a wrapper element holding one child per item, each produced by
 * an XmlSerializer whose root is renamed to the item element name. Writing a null, empty or
 * non-List<T> value emits nothing, so the wrapper is absent. Reading an empty or childless wrapper
 * yields an empty list, never null.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    /// <summary>
    /// A handler for a Dto subelement of a primitive type.
    /// </summary>
    public class DtosXmlValueHandler<T> : IXmlValueHandler
    {
        private readonly XmlSerializer serializer;

        public string ElementName { get; private set; }

        public string Namespace { get; private set; }

        public string ItemElementName { get; private set; }

        public DtosXmlValueHandler(string nameSpace, string elementName, string itemElementName)
        {
            this.Namespace = nameSpace;
            this.ElementName = elementName;
            this.ItemElementName = itemElementName;
            // The serializer root is the item name, not ElementName, because each entry is
            // serialized on its own inside the wrapper that WriteToXml opens.
            var root = new XmlRootAttribute(ItemElementName);
            serializer = new XmlSerializer(typeof (T), null, new Type[0], root, Namespace);
        }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            // A value that is not a List<T>, such as a T[], is treated like null.
            var list = value as List<T>;
            if(list==null || list.Count==0)
            {
                return;
            }

            writer.WriteStartElement(ElementName, Namespace);
            foreach(T dto in list)
            {
                serializer.Serialize(writer, dto, namespaces);
            }
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            // Captured before ReadStartElement, because afterwards the reader sits on the next
            // node and IsEmptyElement no longer describes the wrapper.
            var isEmptyElement = reader.IsEmptyElement;
            var lst = new List<T>();

            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                // Each Deserialize call consumes one item, so the loop ends at the first
                // non-element node, normally the wrapper's end tag. Item names are not checked, so
                // any child element is passed to the serializer.
                while(reader.NodeType==XmlNodeType.Element)
                {
                    lst.Add((T)serializer.Deserialize(reader));
                }
                reader.ReadEndElement();
            }

            return lst;
        }
    }
}
