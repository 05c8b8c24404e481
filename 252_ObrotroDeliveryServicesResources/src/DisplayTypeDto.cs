using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum DisplayTypeDto
    {
        /// <summary>
        /// The lowercase XmlEnum names are what serialized XML carries, not the member names.
        /// </summary>
        [XmlEnum(Name = "seamless")]
        Seamless = 1,
        
        [XmlEnum(Name = "percent")]
        Percent,
        
        [XmlEnum(Name = "absolute")]
        Absolute,
        
        [XmlEnum(Name = "fullscreen")]
        Fullscreen,

        /// <summary>
        /// Launched from a web browser: no display size is asked for.
        /// </summary>
        [XmlEnum(Name = "browser")]
        Browser
    }
}
