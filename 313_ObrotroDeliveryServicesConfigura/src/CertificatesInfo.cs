/*
 * Carries certificates for one host. Each CertificateInfo pairs raw certificate bytes with account
 * names, while AllStoreThumbprints lists thumbprints separately. The public constructors start
 * every list empty.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class CertificateInfo
    {
        public CertificateInfo()
        {
            AccountPermissions = new List<string>();
        }

        public byte[] Certificate { get; set; }
        public List<string> AccountPermissions { get; set; }
    }

    public class CertificatesInfo
    {
        public CertificatesInfo(string hostname)
        {
            Hostname = hostname;
            Certificates = new List<CertificateInfo>();
            AllStoreThumbprints = new List<string>();
        }

        /// <summary>
        /// Sets nothing, so an instance made through this constructor has a null Hostname and null
        /// lists.
        /// </summary>
        private CertificatesInfo()
        {
        }

        public List<CertificateInfo> Certificates { get; set; }
        public List<string> AllStoreThumbprints { get; set; }
        public string Hostname { get; set; }
    }
}
