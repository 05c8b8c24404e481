/*
 * Defines the XML contracts for assigning a desktop. A request parameter object carries the
 * client's name and address. A result object reports either success with a NetBIOS name or failure
 * with an error id. Both are shaped for XmlSerializer, and their XxxSpecified properties leave out
 * any element whose value is null.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.XmlSerializerWrapper;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The request root element is assigndesktopparams in its own namespace, and the Order values
    /// put clientName before clientAddress.
    /// </summary>
    [Serializable]
    [XmlRootAttribute(Namespace = ASSIGN_DESKTOP_PARAMETERS_NAMESPACE, ElementName = ROOT_ELEMENT)]
    public class AssignDesktopParametersDto : IClientParameters
    {
        internal const string ASSIGN_DESKTOP_PARAMETERS_NAMESPACE = "http://obrotro.com/delivery-services/1-0/assigndesktopparams";

        internal const string ROOT_ELEMENT = "assigndesktopparams";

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

    /// <summary>
    /// The result root element is assigndesktop: netbiosname and status are written as attributes
    /// and errorid as a child element.
    /// </summary>
    [Serializable]
    [XmlRootAttribute(Namespace = AssignDesktopResultDto.Namespace, ElementName = "assigndesktop")]
    public class AssignDesktopResultDto
    {
        /// <summary>
        /// A successful result carries only the NetBIOS name; ErrorId stays null, so the errorid
        /// element is left out.
        /// </summary>
        public static AssignDesktopResultDto CreateSuccessfulResult(string netbiosName)
        {
            return new AssignDesktopResultDto { Status = AssignDesktopStatus.Success, NetbiosName = netbiosName};
        }

        /// <summary>
        /// A failed result carries only ErrorId; NetbiosName stays null, so XmlSerializer writes no
        /// netbiosname attribute.
        /// </summary>
        public static AssignDesktopResultDto CreateFailedResult(string errorId)
        {
            return new AssignDesktopResultDto { Status = AssignDesktopStatus.Failure, ErrorId = errorId};
        }

        /// <summary>
        /// Members start at 1, so Failure is 2 and the default value 0 matches neither name; both
        /// factories set Status explicitly.
        /// </summary>
        [Serializable]
        public enum AssignDesktopStatus
        {
            [XmlEnum(Name = "success")]
            Success = 1,

            [XmlEnum(Name = "failure")]
            Failure,
        }

        internal const string Namespace = "http://obrotro.com/delivery-services/1-0/assigndesktop";

        [XmlAttribute(AttributeName = "netbiosname")]
        public string NetbiosName { get; set; }

        [XmlAttribute(AttributeName = "status")]
        public AssignDesktopStatus Status { get; set; }

        [XmlElement(ElementName = "errorid")]
        public string ErrorId { get; set; }

        /// <summary>
        /// This read-only flag is false when ErrorId is null, which drops errorid from the output
        /// of successful results.
        /// </summary>
        [XmlIgnore]
        public bool ErrorIdSpecified { get { return ErrorId != null; } }
    }
}
