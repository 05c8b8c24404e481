using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum AudioTypeDto
    {
        [XmlEnum(Name = "disabled")]
        Disabled = 1,

        [XmlEnum(Name = "low")]
        Low,

        [XmlEnum(Name = "medium")]
        Medium,

        [XmlEnum(Name = "high")]
        High
    }
}
