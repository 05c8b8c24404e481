/*
 * Two optional nullable-enum settings, written as licenseType and then offlineMode, each left out
 * when null through its Specified flag. Clone copies both into a new RadeDto.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class RadeDto : ICloneable
    {
        public object Clone()
        {
            return new RadeDto { LicenseType = LicenseType, OfflineMode = OfflineMode };
        }

        /// <summary>
        /// Once any member uses Order, XmlSerializer requires every serialized member to have one.
        /// </summary>
        [XmlElement("licenseType", Order = 1)]
        public RadeLicenseTypeDto? LicenseType { get; set; }
        
        [XmlIgnore]
        public bool LicenseTypeSpecified
        {
            get { return this.LicenseType.HasValue; }
        }

        [XmlElement("offlineMode", Order = 2)]
        public RadeOfflineModeDto? OfflineMode { get; set; }

        [XmlIgnore]
        public bool OfflineModeSpecified
        {
            get { return this.OfflineMode.HasValue; }
        }

    }
}
