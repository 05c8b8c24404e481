/*
 * Reads and writes a list of ImageDataDto as a wrapper element with one child per image, like the
 * generic list handler but with a string cache on the write path. When the item namespace is the
 * writer's default namespace, each image's XML is built once per size/depth key, stripped of
 * namespace declarations, stored in a static cache and written raw. Otherwise each item goes
 * through the XmlSerializer. Reading never uses the cache.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    /// <summary>
    /// A handler for a Dto subelement of a primitive type.
    /// </summary>
    public class ImageDtoValueHandler : IXmlValueHandler
    {
        private readonly XmlSerializer serializer;

        public string ElementName { get; private set; }

        public string Namespace { get; private set; }

        public string ItemElementName { get; private set; }

        public ImageDtoValueHandler(string nameSpace, string elementName, string itemElementName)
        {
            this.Namespace = nameSpace;
            this.ElementName = elementName;
            this.ItemElementName = itemElementName;
            var root = new XmlRootAttribute(ItemElementName);
            serializer = new XmlSerializer(typeof(ImageDataDto), null, new Type[0], root, Namespace);
        }

        /// <summary>
        /// No indentation, newlines or XML declaration, so the cached fragment can be written raw
        /// inside another document without adding stray text nodes.
        /// </summary>
        private static readonly XmlWriterSettings XmlWriterSettings = new XmlWriterSettings()
            {
                Indent = false, NewLineChars = String.Empty, CloseOutput = false, OmitXmlDeclaration = true
            };

        /// <summary>
        /// Static, so every handler instance reads and fills the same entries, keyed only by the
        /// value computed in WriteToXml.
        /// </summary>
        private static readonly SetOnceCache<int, string> cache = new SetOnceCache<int, string>();

        /// <summary>
        /// Only two namespaces are supported. The default namespace, and one other. Hence we can cache the string if the
        /// default namespace is used
        /// </summary>
        private string CreateValue(ImageDataDto dto)
        {
            using (var sw = new StringWriter())
            using (var xw = XmlWriter.Create(sw, XmlWriterSettings))
            {
                serializer.Serialize(xw, dto);
                // Removes the default namespace and the xsi and xsd declarations that
                // XmlSerializer adds, so the fragment takes its namespace from the enclosing
                // element when it is written raw.
                var strBuilder = sw.ToString()
                    .Replace("xmlns=\"" + Namespace + "\"", "")
                    .Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ", "")
                    .Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" ", "");
                return strBuilder;
            }
        }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            var list = value as List<ImageDataDto>;
            if (list == null || list.Count == 0)
            {
                return;
            }

            writer.WriteStartElement(ElementName, Namespace);
            foreach (var dto in list)
            {
                // An empty prefix means Namespace is the default namespace in the writer's current
                // scope, which the stripped cached fragment needs in order to resolve correctly.
                if (writer.LookupPrefix(Namespace) == "")
                {
                    // Example: Depth 32 and Size 48 give 32 * 512 + 48 = 16432.
                    int key = dto.Depth * 512 + dto.Size; // a key to lookup in cache, no -ve numbers are allowed for size and depth.
                    // Copied to a local so the lambda captures this iteration's item.
                    var dto1 = dto;
                    string str = cache.GetOrCreate(key, _key => CreateValue(dto1));
                    writer.WriteRaw(str);
                    continue;
                }

                serializer.Serialize(writer, dto, namespaces);
            }
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            var isEmptyElement = reader.IsEmptyElement;
            var lst = new List<ImageDataDto>();

            reader.ReadStartElement(); //<imageData>
            if (!isEmptyElement)
            {
                while(reader.NodeType==XmlNodeType.Element)
                {
                    // Each Deserialize consumes one image element; the loop ends at the wrapper's
                    // end tag or any other non-element node.
                    lst.Add((ImageDataDto) serializer.Deserialize(reader));
                }
                reader.ReadEndElement(); //</imageData>
            }

            return lst;
        }
    }
}
