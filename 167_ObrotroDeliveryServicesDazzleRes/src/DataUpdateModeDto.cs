using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Chooses whether the supplied properties are merged into the stored data or replace it.
    /// </summary>
    [Serializable]
    public enum DataUpdateModeDto
    {
        [XmlEnum(Name = "merge")]
        Merge,

        [XmlEnum(Name = "replace")]
        Replace,

        /// <summary>Another name of Replace (the supplied properties replace the stored ones); it is not written.</summary>
        [XmlIgnore]
        TakeNew = Replace
    }
}
