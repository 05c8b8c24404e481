using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent the Ica File Signing configuration settings
    /// </summary>
    public class IcaFileSigning : IConfigObject
    {
        /// <summary>
        /// Whether Ica file signing is enabled 
        /// </summary>
        public bool Enabled
        {
            get; 
            set;
        }
        /// <summary>
        /// The Thumbprint of the certificate to use to sign the ICA file
        /// </summary>
        public string CertificateId
        {
            get;
            set;
        }

        /// <summary>
        /// The HashAlgorithm to use to sign the ICA file
        /// </summary>
        public string HashAlgorithm
        {
            get;
            set;
        }

        /// <summary>
        /// Make a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public IcaFileSigning Clone()
        {
            // All three members are a bool and two strings, so this copy shares nothing that can
            // be changed.
            return new IcaFileSigning { CertificateId = CertificateId, Enabled = Enabled, HashAlgorithm = HashAlgorithm };
        }

        /// <summary>
        /// ToString for this instance
        /// </summary>
        /// <returns>All the useful values for this instance in a string</returns>
        public override string ToString()
        {
            // The certificate is given by its thumbprint, as held in CertificateId.
            return string.Format("Enabled:{0},Algorithm:{1},Certificate:{2}", Enabled, HashAlgorithm, CertificateId);
        }
    }
}
