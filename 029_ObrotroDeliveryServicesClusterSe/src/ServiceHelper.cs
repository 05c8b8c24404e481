namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System.Linq;
    using System.Security.Cryptography;

    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// The join service's passcodes and the business logic it works through, as registered with IoC.
    /// </summary>
    public class ServiceHelper
    {
        /// <summary>
        /// The administrator types the passcode on the joiner, where it must have eight characters.
        /// </summary>
        private const string PasscodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private const int PasscodeLength = 8;

        public ICertificateBL CertificateBL
        {
            get { return IoC.Resolve<ICertificateBL>(); }
        }

        public IUtilitiesBL UtilitiesBL
        {
            get { return IoC.Resolve<IUtilitiesBL>(); }
        }

        public IClusterConfigurationBL ClusterConfigurationBL
        {
            get { return IoC.Resolve<IClusterConfigurationBL>(); }
        }

        public string GenerateNewPasscode()
        {
            var bytes = new byte[PasscodeLength];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return new string(bytes.Select(b => PasscodeCharacters[b % PasscodeCharacters.Length]).ToArray());
        }

        /// <summary>
        /// The certificate that the server group holds for the given member, from this machine's store.
        /// </summary>
        public byte[] GetCertificateRawDataByHostname(ServerInfo server)
        {
            var thumbprint = this.ClusterConfigurationBL.GetClusterMemberCertificateThumbprint(server);
            var certificate = this.CertificateBL.GetCertificate(thumbprint).FirstOrDefault();
            if (certificate == null)
            {
                throw new System.InvalidOperationException(string.Format("No certificate {0} for {1}", thumbprint, server.Hostname));
            }

            return certificate.RawData;
        }
    }
}
