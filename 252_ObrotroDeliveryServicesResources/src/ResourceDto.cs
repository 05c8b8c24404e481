using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// One resource: its values keyed by element name, read and written through the element
    /// handlers registered in ResourcesSerialization. A key that was never set reads as null.
    /// </summary>
    [XmlRoot(ElementName = "resource", Namespace = "http://obrotro.com/delivery-services/2-0/resources")]
    public class ResourceDto : IXmlSerializable
    {
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                object value;
                return elements.TryGetValue(key, out value) ? value : null;
            }
            set { elements[key] = value; }
        }

        public IEnumerable<string> Keys
        {
            get { return elements.Keys; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmptyElement)
            {
                return;
            }

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                var handlerInfo = ResourcesSerialization.GetElementHandler(reader.NamespaceURI, reader.LocalName);
                if (handlerInfo != null)
                {
                    this[handlerInfo.PropertyName] = handlerInfo.ValueHandler.ReadFromXml(reader, ResourcesSerialization.Namespaces);
                }
                else
                {
                    // As for the attributes of resources, unknown elements are skipped.
                    Trace.TraceInformation("Skipping unrecognised element: '{0}' in namespace: '{1}'", reader.LocalName, reader.NamespaceURI);
                    reader.Skip();
                }
            }

            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            ResourcesDto.WriteNamespaces(writer);
            WriteXmlWithoutNamespaces(writer);
        }

        /// <summary>
        /// Writes the values that have a registered handler, in the handlers' order. Null values
        /// are left out.
        /// </summary>
        public void WriteXmlWithoutNamespaces(XmlWriter writer)
        {
            foreach (var handlerInfo in ResourcesSerialization.GetElementHandlers())
            {
                var value = this[handlerInfo.PropertyName];
                if (value != null)
                {
                    handlerInfo.ValueHandler.WriteToXml(writer, value, ResourcesSerialization.Namespaces);
                }
            }
        }

        public override string ToString()
        {
            return "Resource: " + String.Join(", ", (from e in elements
                select e.Key + "=" + e.Value).ToArray());
        }
    }
}
