/*
 * Serializable offline modes numbered from 1, so Launch is 3, and written to XML as lowercase
 * "none", "immediate" and "launch".
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    [Serializable]
    public enum RadeOfflineMode
    {
        [XmlEnum(Name="none")]
        None =  1 ,
        [XmlEnum(Name="immediate")]
        Immediate,
        [XmlEnum(Name="launch")]
        Launch
    }
}
