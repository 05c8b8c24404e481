/*
 * Hand-written IXmlSerializable for the resources document. The resources element carries
 * extension attributes, kept by property name in a dictionary, and a sequence of resource
 * children, each handled by ResourceDto. Known attributes and namespace declarations both come
 * from the static ResourcesSerialization registry, so reading and writing agree only while that
 * registry lists the same handlers. WriteXml expects its caller to have opened the resources
 * element, as XmlSerializer does for an IXmlSerializable root.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [XmlRoot(ElementName = "resources", Namespace = "http://obrotro.com/delivery-services/2-0/resources")]
    public class ResourcesDto : IXmlSerializable
    {
        /// <summary>
        /// Dictionary of the attributes defined directly against the reources element.
        /// Known types should be defined with an IAttributeSerializationHandler and
        /// referneced in the ResourcesSerialization class.
        /// </summary>
        public Dictionary<string, object> Attributes { get; private set; }

        public List<ResourceDto> Resources { get; set; }

        public ResourcesDto()
        {
            Attributes = new Dictionary<string, object>();
            Resources = new List<ResourceDto>();
        }

        /// <summary>
        /// AddRange enumerates originalResources once and throws ArgumentNullException if it is
        /// null.
        /// </summary>
        public ResourcesDto(IEnumerable<ResourceDto> originalResources)
            : this()
        {
            Resources.AddRange(originalResources);
        }
        
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // If the reader is not on the resources start element in the resources namespace, the
            // method logs and returns without consuming anything, leaving Attributes and Resources
            // unchanged.
            if (reader.NodeType != XmlNodeType.Element || reader.NamespaceURI != "http://obrotro.com/delivery-services/2-0/resources" || reader.LocalName != "resources")
            {
                Trace.TraceError("Unexpected initial node type:{0}, name:'{1}' ns:'{2}'", reader.NodeType, 
                                reader.LocalName, reader.NamespaceURI);
                return;
            }

            while (reader.MoveToNextAttribute())
            {
                // Attributes are matched by namespace and local name. The handler converts the
                // text and stores it under its PropertyName, so the later of two attributes mapped
                // to the same PropertyName wins.
                var attributeHandlerInfo = ResourcesSerialization.GetAttributeHandler(reader.NamespaceURI, reader.LocalName);
                if (attributeHandlerInfo != null)
                {
                    Attributes[attributeHandlerInfo.PropertyName] = attributeHandlerInfo.ValueHandler.FromString(reader.Value);
                }
                else
                {
                    // Don't error on unrecognised attributes
                    //    to allow desktopviewer to support future CDS versions.
                    Trace.TraceInformation("Skipping unrecognised attribute: '{0}' in namespace: '{1}'", reader.LocalName, reader.NamespaceURI);
                }

                reader.ReadAttributeValue();
            }

            // Returns from the last attribute to the element so that ReadStartElement can consume
            // the start tag.
            reader.MoveToElement();
            reader.ReadStartElement("resources", "http://obrotro.com/delivery-services/2-0/resources");
            // Replaces any list set earlier, for example by the constructor, whereas Attributes is
            // only overwritten key by key and never cleared.
            Resources = new List<ResourceDto>();
            // Stops at the first node that is not a resource element in this namespace, normally
            // the end tag. ResourceDto.ReadXml must consume its whole element for the loop to
            // advance.
            while (reader.NodeType == XmlNodeType.Element && reader.NamespaceURI == "http://obrotro.com/delivery-services/2-0/resources" && reader.LocalName == "resource" )
            {
                var res1 = new ResourceDto();
                Resources.Add(res1);
                res1.ReadXml(reader);
            }

            // Skipped once the reader reaches NodeType None, such as at the end of the input;
            // otherwise the closing tag is consumed here.
            if ((reader.NodeType != XmlNodeType.None))
            {
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteNamespaces(writer);

            // Iterates the registry rather than the dictionary, so Attributes entries without a
            // registered handler are never written, and attributes come out in registry order.
            foreach (var handlerInfo in ResourcesSerialization.GetAttributeHandlers())
            {
                object value;
                if (Attributes.TryGetValue(handlerInfo.PropertyName, out value))
                {
                    var stringValue = handlerInfo.ValueHandler.ToString(value);
                    // Attributes in no namespace get no prefix; the others use whatever prefix
                    // WriteNamespaces declared for their namespace.
                    var prefix = handlerInfo.NameSpace == String.Empty ? null : writer.LookupPrefix(handlerInfo.NameSpace);

                    writer.WriteAttributeString(prefix, handlerInfo.AttributeName, null, stringValue);
                }
            }

            foreach (var resource in Resources)
            {
                writer.WriteStartElement("resource", "http://obrotro.com/delivery-services/2-0/resources");
                // The resource element is opened and closed here around the content that
                // ResourceDto writes.
                resource.WriteXmlWithoutNamespaces(writer);
                writer.WriteEndElement();
            }
        }

        internal static void WriteNamespaces(XmlWriter writer)
        {
            // Declares each registered namespace as xmlns:Name on the currently open element, so
            // it must run before any child element is written.
            foreach (var ns in ResourcesSerialization.Namespaces.ToArray())
            {
                writer.WriteAttributeString("xmlns", ns.Name, null, ns.Namespace);
            }
        }

        public override string ToString()
        {
            // Example: two resources give "Resources:" followed by each resource's ToString on its
            // own line, joined with CRLF.
            return "Resources:\r\n" + String.Join("\r\n", (from o in Resources
                select o.ToString()).ToArray());
        }
    }
}
