using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum ColorDepthTypeDto
    {
        [XmlEnum(Name = "twocolor")]
        TwoColor = 1,

        [XmlEnum(Name = "sixteencolor")]
        SixteenColor,

        [XmlEnum(Name = "color256")]
        Color256,

        [XmlEnum(Name = "highcolor")]
        HighColor
    }
}
