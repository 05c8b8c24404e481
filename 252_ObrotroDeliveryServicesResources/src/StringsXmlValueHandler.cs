/*
 * Reads and writes a list of strings as a wrapper element holding one text child per entry, with
 * names and namespace taken from settable properties. Writing null or an empty list emits nothing,
 * and reading an empty wrapper gives an empty list.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    /// <summary>
    /// A handler for a primitive type.
    /// </summary>
    public class StringsXmlValueHandler : IXmlValueHandler
    {
        public string Namespace { get; set; }

        public string ElementName { get; set; }

        public string ItemElementName { get; set; }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            var list = value as List<string>;
            if (list == null || list.Count == 0)
            {
                return;
            }

            writer.WriteStartElement(ElementName, Namespace);
            foreach (var str in list)
            {
                writer.WriteStartElement(ItemElementName, Namespace);
                writer.WriteString(str);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            var lst = new List<String>();
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                return lst;
            }

            reader.ReadStartElement();
            // Only children matching ItemElementName in Namespace are read, and the loop stops at
            // anything else. ReadEndElement then expects the wrapper's end tag, so an unexpected
            // child makes it throw XmlException.
            while(reader.NodeType == XmlNodeType.Element && reader.LocalName == ItemElementName && reader.NamespaceURI == Namespace)
            {
                reader.ReadStartElement(ItemElementName, Namespace);
                lst.Add(reader.ReadString());
                reader.ReadEndElement();
            }

            reader.ReadEndElement();
            return lst;
        }
    }
}
