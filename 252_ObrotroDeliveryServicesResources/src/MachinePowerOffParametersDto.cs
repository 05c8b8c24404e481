using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.XmlSerializerWrapper;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// This has the same shape as the assign-desktop parameters but its own root and namespace, so
    /// the two documents are not interchangeable.
    /// </summary>
    [Serializable]
    [XmlRootAttribute(Namespace = MACHINE_POWER_OFF_PARAMETERS_NAMESPACE, ElementName = ROOT_ELEMENT)]
    public class MachinePowerOffParametersDto : IClientParameters
    {
        /// <summary>
        /// Requests must use exactly this namespace and this root element to bind to this type.
        /// </summary>
        internal const string MACHINE_POWER_OFF_PARAMETERS_NAMESPACE = "http://obrotro.com/delivery-services/1-0/machinepoweroffparams";

        /// <summary>
        /// The root element name is case sensitive.
        /// </summary>
        internal const string ROOT_ELEMENT = "machinepoweroffparams";

        /// <summary>
        ///     Name of the client that is making the request.
        /// </summary>
        [XmlElement(Order = 2, ElementName = "clientName")]
        public string ClientName { get; set; }

        /// <summary>
        ///     Whether the client name is specified. Assists with xml serialization.
        /// </summary>
        [XmlIgnore]
        public bool ClientNameSpecified { get { return ClientName != null; } }


        /// <summary>
        ///     IP Address of the client that is making the request.
        /// </summary>
        [XmlElement(Order = 3, ElementName = "clientAddress")]
        public string ClientAddress { get; set; }

        /// <summary>
        ///     Whether the client address is specified. Assists with xml serialization.
        /// </summary>
        [XmlIgnore]
        public bool ClientAddressSpecified { get { return ClientAddress != null; } }

        //Added for Interface Method Implementation.
        [XmlIgnore]
        public string DeviceId { get { return null; } }
    }
}
