/*
 * Groups the authentication settings of a Windows service endpoint: a mode, a reference to a
 * server certificate and a list of thumbprints. The constructor creates an empty certificate and
 * an empty thumbprint list, so neither starts as null.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing configuration of a StoreFront Windows Service
    /// </summary>
    public class Authentication : IConfigObject
    {
        public AuthenticationMode AuthenticationMode { get; set; }

        public ExtendedCertificate ServerCertificate { get; set; }

        public Thumbprints Thumbprints { get; set; }

        public Authentication()
        {
            Thumbprints = new Thumbprints();
            ServerCertificate = new ExtendedCertificate();
        }

        /// <summary>
        /// Makes a deep copy. The certificate and the thumbprint list are cloned through their own
        /// Clone methods, so edits to the copy leave the source unchanged.
        /// </summary>
        public Authentication Clone()
        {
            var authenticationClone = new Authentication()
                                          {
                                              AuthenticationMode = AuthenticationMode,
                                              ServerCertificate = ServerCertificate.Clone(),
                                              Thumbprints = Thumbprints.Clone(),
                                          };

            return authenticationClone;
        }
    }
}
