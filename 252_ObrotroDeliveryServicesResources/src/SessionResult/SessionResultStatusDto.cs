using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult
{
    /// <summary>
    /// Unlike the other enums this starts at 0, so an unset value reads as Failure.
    /// </summary>
    [Serializable]
    public enum SessionResultStatusDto
    {
        /// <summary>
        /// The operation has failed.
        /// </summary>
        [XmlEnum(Name = "failure")]
        Failure = 0,
        
        /// <summary>
        /// Some of the resources were started.
        /// </summary>
        [XmlEnum(Name = "partial")]
        Partial = 1,
        
        /// <summary>
        /// All resources were started successfully.
        /// </summary>
        [XmlEnum(Name = "success")]
        Success = 2,

        [XmlEnum(Name = "inProgress")]
        InProgress = 4,

        [XmlEnum(Name = "empty")]
        Empty = 5,
    }
}
