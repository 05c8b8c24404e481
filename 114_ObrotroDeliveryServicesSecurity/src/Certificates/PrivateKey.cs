namespace Obrotro.DeliveryServices.Security.Certificates
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using Obrotro.DeliveryServices.Security.Diagnostics;
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Provides extended methods associated with a certificate's private key.
    /// </summary>
    public static class PrivateKey
    {
        /// <summary>
        /// Machine-wide key containers live under CommonApplicationData in this folder; it is
        /// searched before any per-user folder.
        /// </summary>
        private static readonly string MachineKeys = @"Microsoft\Crypto\RSA\MachineKeys";
        /// <summary>
        /// Per-user key containers sit one level below this folder, in subdirectories that are
        /// enumerated one by one.
        /// </summary>
        private static readonly string UserKeys = @"Microsoft\Crypto\RSA";

        /// <summary>
        /// Gets the path of the certificate's private key.
        /// </summary>
        /// <param name="certificate">The certificate having a private key.</param>
        /// <returns>The path to the private key if one exists, null otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">certificate is null.</exception>
        /// <exception cref="System.ArgumentException">certificate does not have a private key.</exception>
        public static string GetPrivateKeyPath(this X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            if (!certificate.HasPrivateKey)
            {
                throw new ArgumentException(string.Format(Resources.CertificateWithNoPrivateKeyFormat, certificate.Thumbprint));
            }

            // Only keys exposed as RSACryptoServiceProvider can be resolved to a container file;
            // any other key type falls through to the null result.
            if (certificate.PrivateKey != null)
            {
                var rsaKey = certificate.PrivateKey as RSACryptoServiceProvider;
                if (rsaKey != null)
                {
                    var keyContainerName = rsaKey.CspKeyContainerInfo.UniqueKeyContainerName;
                    if (!string.IsNullOrEmpty(keyContainerName))
                    {
                        // The machine store is checked first, so a container name present in both
                        // locations resolves to the machine path.
                        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PrivateKey.MachineKeys);
                        // The container name is used as the search pattern, so it matches that
                        // file name directly.
                        var files = Directory.GetFiles(path, keyContainerName);
                        if (files.Length > 0)
                        {
                            return Path.Combine(path, keyContainerName);
                        }

                        // The first user subdirectory holding the container wins, in the order
                        // Directory.GetDirectories returns them.
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PrivateKey.UserKeys);
                        var directories = Directory.GetDirectories(path);
                        if (directories.Length > 0)
                        {
                            foreach (var dir in directories)
                            {
                                files = Directory.GetFiles(dir, keyContainerName);
                                if (files.Length > 0)
                                {
                                    return Path.Combine(dir, keyContainerName);
                                }
                            }
                        }
                    }
                }
            }

            // Reached when the key is not an RSA CSP key, the container name is empty, or no
            // matching file exists in either location.
            return null;
        }

        /// <summary>
        /// Adds read access to the certificate's private key.
        /// </summary>
        /// <param name="certificate">
        /// The certificate to be updated.
        /// </param>
        /// <param name="accountIdentity">
        /// The account identity gaining access to the certificate's private key.
        /// </param>
        /// <returns>
        /// true if the rights were successfully added to the certificate's private key, false otherwise.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown as follows:
        /// cert is null.
        /// accountIdentity is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// cert does not have a private key.
        /// </exception>
        /// <exception cref="System.Exception">
        /// cert private key is not a RSACryptoServiceProvider.
        /// </exception>
        /// <remarks>
        /// Only RSA-based private keys are supported.  This is primarily due to the fact that AddAccessRule
        /// is not implemented by the ECDsaCng class.
        /// </remarks>
        public static bool AddReadAccessToPrivateKey(this X509Certificate2 certificate, string accountIdentity)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            if (!certificate.HasPrivateKey)
            {
                throw new ArgumentException(string.Format(Resources.CertificateWithNoPrivateKeyFormat, certificate.Thumbprint));
            }

            if (string.IsNullOrEmpty(accountIdentity))
            {
                throw new ArgumentNullException("accountIdentity");
            }

            // Other key types are rejected; the remarks above give the reason.
            var rsaKey = certificate.PrivateKey as RSACryptoServiceProvider;

            if (rsaKey == null)
            {
                Trace.Tracer.WriteError("AddReadAccessToPrivateKey: Only RSA-based keys are supported.");
                throw new Exception(string.Format(Resources.OnlyRSACertificatesSupportedFormat, certificate.PrivateKey.GetType().FullName));
            }

            var keyContainerInfo = rsaKey.CspKeyContainerInfo;
            // The parameters target the existing container by its unique name in the machine key
            // store and carry a copy of its current security descriptor, which is then edited.
            var cspParameters = new CspParameters
            {
                Flags = CspProviderFlags.UseMachineKeyStore,
                KeyContainerName = keyContainerInfo.UniqueKeyContainerName,
                CryptoKeySecurity = keyContainerInfo.CryptoKeySecurity
            };

            var account = new NTAccount(accountIdentity);

            // The rule is added only to the descriptor held in the parameters; it is applied when
            // a provider is constructed from them below.
            cspParameters.CryptoKeySecurity.AddAccessRule(
                new CryptoKeyAccessRule(account, CryptoKeyRights.GenericRead, AccessControlType.Allow));

            // the access control rules will take effect once a cryptographic key is created using these parameters.
            var rsaKeyPair = new RSACryptoServiceProvider(cspParameters);
            
            // The result is always true; failures surface as exceptions instead.
            return true;
        }

        /// <summary>
        /// Removes read access to the certificate's private key.
        /// </summary>
        /// <param name="certificate">
        /// The certificate to be updated.
        /// </param>
        /// <param name="accountIdentity">
        /// The account identity to have access to the certificate's private key removed.
        /// </param>
        /// <returns>
        /// true if the rights were successfully removed from the certificate's private key, false otherwise.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown as follows:
        /// cert is null.
        /// accountIdentity is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// cert does not have a private key.
        /// </exception>
        /// <exception cref="System.Exception">
        /// cert private key is not a RSACryptoServiceProvider.
        /// </exception>
        /// <remarks>
        /// Only RSA-based private keys are supported.  This is primarily due to the fact that RemoveAccessRule
        /// is not implemented by the ECDsaCng class.
        /// </remarks>
        public static bool RemoveReadAccessFromPrivateKey(this X509Certificate2 certificate, string accountIdentity)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            if (!certificate.HasPrivateKey)
            {
                throw new ArgumentException(string.Format(Resources.CertificateWithNoPrivateKeyFormat, certificate.Thumbprint));
            }

            if (string.IsNullOrEmpty(accountIdentity))
            {
                throw new ArgumentNullException("accountIdentity");
            }

            var rsaKey = certificate.PrivateKey as RSACryptoServiceProvider;

            if (rsaKey == null)
            {
                Trace.Tracer.WriteError("RemoveReadAccessToPrivateKey: Only RSA-based keys are supported.");
                throw new Exception(string.Format(Resources.OnlyRSACertificatesSupportedFormat, certificate.PrivateKey.GetType().FullName));
            }

            var keyContainerInfo = rsaKey.CspKeyContainerInfo;
            // Built the same way as in AddReadAccessToPrivateKey: the existing container in the
            // machine key store, plus its current security descriptor.
            var cspParameters = new CspParameters
            {
                Flags = CspProviderFlags.UseMachineKeyStore,
                KeyContainerName = keyContainerInfo.UniqueKeyContainerName,
                CryptoKeySecurity = keyContainerInfo.CryptoKeySecurity
            };

            var account = new NTAccount(accountIdentity);

            // The change is made to the descriptor in the parameters and is applied by
            // constructing the provider below.
            cspParameters.CryptoKeySecurity.RemoveAccessRule(
                new CryptoKeyAccessRule(account, CryptoKeyRights.GenericRead, AccessControlType.Allow));

            var rsaKeyPair = new RSACryptoServiceProvider(cspParameters);

            // The result is always true; failures surface as exceptions instead.
            return true;
        }
    }
}
