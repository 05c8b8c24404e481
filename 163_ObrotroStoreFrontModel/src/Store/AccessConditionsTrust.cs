using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A .NET class representing a certificate and gateway server that are trusted for access conditions.
    /// </summary>
    public class AccessConditionsTrust : IConfigObject
    {
        /// <summary>
        /// Both values are fixed at construction; to change one, replace the entry.
        /// </summary>
        public string ServerName { get; private set; }

        public string CertificateId { get; private set; }

        public AccessConditionsTrust Clone()
        {
            return new AccessConditionsTrust(ServerName, CertificateId);
        }

        public AccessConditionsTrust(string serverName, string certificateId)
        {
            ServerName = serverName;
            CertificateId = certificateId;
        }
    }
}
