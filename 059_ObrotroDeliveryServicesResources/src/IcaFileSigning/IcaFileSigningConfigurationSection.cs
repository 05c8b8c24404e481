// The icaFileSigning configuration section that IcaFileSigningConfigurationParser reads; no part
// held it. Written like IcaLaunchDefaultsConfigurationSection (248), for the IcaFileSigning model (163).
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class IcaFileSigningConfigurationSection : ConfigurationSection, IConfigManagementSection
    {
        private const string EnabledAttribute = "enabled";
        private const string CertificateIdAttribute = "certificateId";
        private const string HashAlgorithmAttribute = "hashAlgorithm";

        [ConfigurationProperty(EnabledAttribute, IsRequired = false, DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(CertificateIdAttribute, IsRequired = false)]
        public string CertificateId
        {
            get { return this[CertificateIdAttribute] as string; }
            set { this[CertificateIdAttribute] = value; }
        }

        [ConfigurationProperty(HashAlgorithmAttribute, IsRequired = false)]
        public string HashAlgorithm
        {
            get { return this[HashAlgorithmAttribute] as string; }
            set { this[HashAlgorithmAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            IcaFileSigning obj = configurationObject as IcaFileSigning;
            if (obj == null)
            {
                throw new NullReferenceException("IcaFileSigning");
            }
            this.Enabled = obj.Enabled;
            this.CertificateId = obj.CertificateId;
            this.HashAlgorithm = obj.HashAlgorithm;
        }

        public IConfigObject Get()
        {
            return new IcaFileSigning
            {
                Enabled = this.Enabled,
                CertificateId = this.CertificateId,
                HashAlgorithm = this.HashAlgorithm
            };
        }

        public string SectionName { get { return base.SectionInformation.Name; } }
    }
}
