/*
 * Offline modes none, immediate and launch, serialized by lowercase XML name with values 1 to 3.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum RadeOfflineModeDto
    {
        [XmlEnum(Name = "none")]
        None = 1,
        
        [XmlEnum(Name = "immediate")]
        Immediate,
        
        [XmlEnum(Name = "launch")]
        Launch
    }
}
