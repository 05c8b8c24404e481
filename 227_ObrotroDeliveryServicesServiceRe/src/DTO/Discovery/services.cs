/*
 * Defines the XML shape of the service list in the service record namespace for XmlSerializer.
 * Services and servicesType each hold a flat sequence of Service entries, and each entry
 * (serviceListType) carries descriptions, an address, gateways and beacons. Read-only Specified
 * properties tell the serializer to leave out a member whose array is null or empty, so no empty
 * wrapper elements are written. The enums at the end appear in gateway attributes under their
 * member names.
 */
namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery {
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ComponentModel;
    using System;
    using Obrotro.DeliveryServices.CoreUtilities;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.obrotro.com/ServiceRecord")]
    [System.Xml.Serialization.XmlRootAttribute("Services", Namespace="http://www.obrotro.com/ServiceRecord", IsNullable=false)]
    public class Services {

        /// <summary>
        /// Sets the version before the serializer fills in values, so input without a version
        /// attribute reads as "1.0".
        /// </summary>
        public Services() {
            this.version = "1.0";
        }

        /// <summary>
        /// XmlElement on an array writes each entry as a direct Service child with no wrapper
        /// element, and a null array writes nothing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public serviceListType[] Service {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("schemaLocation", Namespace="http://www.w3.org/2001/XMLSchema-instance")]
        public string xsiSchemaLocation {
            get {
                return "http://www.obrotro.com/ServiceRecord Discovery.xsd";
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string version {
            get;
            set;
        }
    }

    /// <summary>
    /// One service entry; it can also be a root element of its own, named Service.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    [System.Xml.Serialization.XmlRootAttribute("Service", Namespace="http://www.obrotro.com/ServiceRecord", IsNullable=false)]
    public class serviceListType {
        public string SRID {
            get;
            set;
        }
        
        public string Name {
            get;
            set;
        }
        
        /// <summary>
        /// XmlArrayItem wraps the array: a LocalisedServiceDescriptions element holds one
        /// Description element per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Description", IsNullable=false)]
        public localisedStringType[] LocalisedServiceDescriptions {
            get;
            set;
        }
        
        /// <summary>
        /// XmlSerializer looks for a public bool named after a member plus Specified and leaves the
        /// member out when it is false. Here the flag is derived, so a null or empty array writes
        /// no wrapper. XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool LocalisedServiceDescriptionsSpecified {
            get {
                return !CollectionUtils.IsNullOrEmpty(this.LocalisedServiceDescriptions);
            }
        }

        public addressType Address {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Gateway", IsNullable=false)]
        public gatewayType[] Gateways {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool GatewaysSpecified {
            get {
                return !CollectionUtils.IsNullOrEmpty(this.Gateways);
            }
        }

        public beaconListType Beacons {
            get;
            set;
        }
        
        /// <summary>
        /// True only when Beacons exists and at least one of its lists has entries. For example,
        /// Internal empty and External null give false, so no Beacons element is written even
        /// though the object exists.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool BeaconsSpecified {
            get {
                return this.Beacons != null &&
                        (!CollectionUtils.IsNullOrEmpty(this.Beacons.Internal) ||
                         !CollectionUtils.IsNullOrEmpty(this.Beacons.External));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get;
            set;
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public class localisedStringType {

        /// <summary>
        /// The constructor and DefaultValue both use "en". A lang of "en" is therefore left out on
        /// write and restored on read, while any other language is written out.
        /// </summary>
        public localisedStringType() {
            this.lang = "en";
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="language")]
        [System.ComponentModel.DefaultValueAttribute("en")]
        public string lang {
            get;
            set;
        }
        
        /// <summary>
        /// XmlText makes Value the element's text content rather than a child element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get;
            set;
        }
    }

    /// <summary>
    /// Same shape as Services but not a root; Discovery uses it for its Services element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public class servicesType {
        
        public servicesType() {
            this.version = "1.0";
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public serviceListType[] Service {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string version {
            get;
            set;
        }
    }

    /// <summary>
    /// Internal and External each become a wrapper element of Beacon strings. Their Specified flags
    /// leave out a wrapper whose array is null or empty, each independently of the other.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public class beaconListType {
        [System.Xml.Serialization.XmlArrayItemAttribute("Beacon", IsNullable=false)]
        public string[] Internal {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool InternalSpecified {
            get {
                return !CollectionUtils.IsNullOrEmpty(this.Internal);
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Beacon", IsNullable=false)]
        public string[] External {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool ExternalSpecified {
            get {
                return !CollectionUtils.IsNullOrEmpty(this.External);
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public class gatewayType {

        public gatewayType() {
            this.Default = false;
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Location {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get;
            set;
        }
        
        /// <summary>
        /// Default is written only when true. The constructor and DefaultValue both use false, and
        /// the serializer leaves out a value equal to its DefaultValue.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Default {
            get;
            set;
        }

        /// <summary>
        /// Enum attributes are written as member names such as Enterprise, not as numbers.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public editionType Edition {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public authType Auth {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public rewriteModeType RewriteMode {
            get;
            set;
        }
    }

    /// <summary>
    /// The text content holds the address, and StoreType is an attribute on the same element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public class addressType {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StoreType {
            get;
            set;
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get;
            set;
        }
    }

    /// <summary>
    /// Members start at 1, so 0, the default of an unset field, is not a named member.
    /// DiscoveryDtoUtilities.GetGatewayAuthType picks among these for a gateway.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public enum authType {
        
        None = 1,
        
        Domain = 2,
        
        RSA = 3,
        
        DomainAndRSA = 4,
        
        SMS = 5,
        
        SmartCard = 6,
        
        GatewayKnows = 7,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public enum editionType {
        
        Standard = 1,
        
        Advanced = 2,
        
        Enterprise = 3,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.obrotro.com/ServiceRecord")]
    public enum rewriteModeType {
        
        NONE = 1,
        
        SG_RW = 2,
        
        ENTCVPN_RW = 3,
    }
}
