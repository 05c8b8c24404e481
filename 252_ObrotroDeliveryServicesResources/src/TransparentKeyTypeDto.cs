/*
 * Transparent key kinds, serialized by lowercase XML name, so FullscreenOnly is written as
 * fullscreenonly; values run 1 to 3.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum TransparentKeyTypeDto
    {
        [XmlEnum(Name = "local")]
        Local = 1,
        
        [XmlEnum(Name = "remote")]
        Remote,
        
        [XmlEnum(Name = "fullscreenonly")]
        FullscreenOnly
    }
}
