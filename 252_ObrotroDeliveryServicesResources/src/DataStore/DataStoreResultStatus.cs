/*
 * Outcomes a data store call can report, serialized by XmlSerializer under each member's XmlEnum
 * name.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore
{
    [Serializable]
    public enum DataStoreResultStatus
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 names no member.
        /// </summary>
        [XmlEnum(Name = "Success")]
        Success = 1,

        [XmlEnum(Name = "NotFound")]
        NotFound,

        [XmlEnum(Name = "NoData")]
        NoData,

        [XmlEnum(Name = "NotPermitted")]
        NotPermitted,

        [XmlEnum(Name = "Failed")]
        Failed
    }
}
