/*
 * Image formats, each with an explicit value from 1 to 4 and serialized under its lowercase format
 * name.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public enum ImageFormatDto
    {
        [XmlEnum(Name = "png")]
        Png = 1,

        [XmlEnum(Name = "gif")]
        Gif = 2,

        [XmlEnum(Name = "ico")]
        Ico = 3,

        [XmlEnum(Name = "bmp")]
        Bmp = 4,
    }
}
