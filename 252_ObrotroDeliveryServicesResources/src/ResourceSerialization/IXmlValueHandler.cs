using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// Custom handler interface for objects containing custom serialization logic
    /// </summary>
    public interface IXmlValueHandler
    {
        /// <summary>
        /// Write the contents of value to the file
        /// </summary>
        /// <param name="writer">Xml writer object reference</param>
        /// <param name="value">The object to be written to output xml file</param>
        /// <param name="namespaces">Xml namespace which the generated xml will use</param>
        void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces);

        /// <summary>
        /// Read the input xml file's contents and transform it to a strongly typed object
        /// </summary>
        /// <param name="reader">xmlreader</param>
        /// <param name="namespaces">xml namespace information to use with serializer</param>
        object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces);
    }
}
