using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// The shared registry of the element and attribute handlers that the components add at
    /// application start. Every namespace a component uses, other than the resources namespace
    /// (the default one) and no namespace, is given a prefix in Namespaces.
    /// </summary>
    public static class ResourcesSerialization
    {
        private const string ResourcesNamespace = "http://obrotro.com/delivery-services/2-0/resources";

        private static readonly object SyncRoot = new object();

        // Replaced, never changed, so readers can walk a list while a component is being added.
        private static List<ElementHandlerInfo> elementHandlers = new List<ElementHandlerInfo>();
        private static List<AttributeHandlerInfo> attributeHandlers = new List<AttributeHandlerInfo>();

        private static readonly XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();

        public static XmlSerializerNamespaces Namespaces
        {
            get { return namespaces; }
        }

        public static void AddComponent(IXmlComponent component)
        {
            lock (SyncRoot)
            {
                var elements = new List<ElementHandlerInfo>(elementHandlers);
                elements.AddRange(component.GetElementHandlers());
                var attributes = new List<AttributeHandlerInfo>(attributeHandlers);
                attributes.AddRange(component.GetAttributeHandlers());

                var known = new HashSet<string>(namespaces.ToArray().Select(n => n.Namespace));
                foreach (var ns in elements.Select(e => e.NameSpace).Concat(attributes.Select(a => a.NameSpace)))
                {
                    if (!String.IsNullOrEmpty(ns) && ns != ResourcesNamespace && known.Add(ns))
                    {
                        namespaces.Add("ns" + known.Count, ns);
                    }
                }

                elementHandlers = elements;
                attributeHandlers = attributes;
            }
        }

        public static IEnumerable<ElementHandlerInfo> GetElementHandlers()
        {
            return elementHandlers;
        }

        public static IEnumerable<AttributeHandlerInfo> GetAttributeHandlers()
        {
            return attributeHandlers;
        }

        public static ElementHandlerInfo GetElementHandler(string nameSpace, string elementName)
        {
            return elementHandlers.FirstOrDefault(h => h.NameSpace == nameSpace && h.ElementName == elementName);
        }

        public static AttributeHandlerInfo GetAttributeHandler(string nameSpace, string attributeName)
        {
            return attributeHandlers.FirstOrDefault(h => h.NameSpace == nameSpace && h.AttributeName == attributeName);
        }
    }
}
