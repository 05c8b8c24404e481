using System;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The reply of a launch request (application/vnd.obrotro.launchdata+xml): the status as an
    /// attribute and the detail (ICA or RADE file, retry or error) as an element.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "launch", Namespace = Namespaces.LaunchData)]
    public class LaunchResultDto
    {
        [XmlAttribute(AttributeName = "status")]
        public LaunchStatus Status { get; set; }

        [XmlElement(ElementName = "detail")]
        public LaunchResultDetailDto ResultDetail { get; set; }

        /// <summary>
        /// Delayed, success and retry are other names of Retry and Success; they are not written.
        /// </summary>
        [Serializable]
        public enum LaunchStatus
        {
            [XmlEnum(Name = "success")]
            Success = 1,

            [XmlEnum(Name = "retry")]
            Retry = 2,

            [XmlEnum(Name = "error")]
            Error = 3,

            [XmlIgnore]
            Delayed = Retry,

            [XmlIgnore]
            success = Success,

            [XmlIgnore]
            retry = Retry
        }
    }
}
