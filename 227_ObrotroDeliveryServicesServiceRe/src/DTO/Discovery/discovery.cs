/*
 * Defines the Discovery root element, which XmlSerializer maps to and from XML in the service
 * record namespace; it carries authentication and store endpoint URIs, a Services list and a
 * version attribute.
 */
namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery {
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.obrotro.com/ServiceRecord")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.obrotro.com/ServiceRecord", IsNullable=false)]
    public class Discovery {

        /// <summary>
        /// XmlSerializer calls this constructor before reading, so a document without a version
        /// attribute yields "1.0".
        /// </summary>
        public Discovery() {
            this.version = "1.0";
        }

        /// <summary>
        /// The element names contain a hyphen, so the XML names differ from the property names.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("AuthEnd-point", DataType="anyURI")]
        public string AuthEndpoint {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("End-point", DataType="anyURI")]
        public string Endpoint {
            get;
            set;
        }

        public servicesType Services {
            get;
            set;
        }

        /// <summary>
        /// A public field is serialized like a property; its initial value writes the
        /// xsi:schemaLocation hint naming Discovery.xsd.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("schemaLocation", Namespace="http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation = "http://www.obrotro.com/ServiceRecord Discovery.xsd";

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string version {
            get;
            set;
        }
    }
}
