/*
 * Result kinds of an enumeration, serialized by lowercase XML name; values run 1 to 4, leaving 0
 * unnamed.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum EnumerationResultTypeDto
    {
        [XmlEnum(Name = "failed")]
        Failed = 1,

        [XmlEnum(Name = "partial")]
        Partial,

        [XmlEnum(Name = "full")]
        Full,

        [XmlEnum(Name = "unsupported")]
        Unsupported
    }
}
