using Obrotro.DeliveryServices.Security.Properties;
using System;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.DiffieHellman
{
    /// <summary>
    /// This class uses the <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa833213.aspx">CNG API</see> for key exchanges.
    /// </summary>
    public class DiffieHellmanCNG : DiffieHellman
    {
        /// <summary>
        /// The saved copy of the public key.
        /// </summary>
        private readonly DiffieHellmanPublicKey key;

        /// <summary>
        /// Handle to the DH algorithm.
        /// </summary>
        private KeyExchangeAPI.SafeBCryptAlgorithmHandle hAlgorithm;

        /// <summary>
        /// Handle for the key of the local dh exchange.
        /// </summary>
        private KeyExchangeAPI.SafeBCryptKeyHandle hExchangeKey;

        /// <summary>
        /// The local party DH Parameters.
        /// </summary>
        private DiffieHellmanHeader dhParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffieHellmanCNG" /> class.
        /// </summary>
        /// <exception cref="CryptographicException">
        /// </exception>
        public DiffieHellmanCNG()
        {
            // open the DH algorithm provider
            uint status = KeyExchangeAPI.BCryptOpenAlgorithmProvider(out this.hAlgorithm, "DH", "Microsoft Primitive Provider", KeyExchangeAPI.AlgorithmProviderOptions.None);
            // Each failure path calls Release before throwing, so handles opened by earlier steps
            // are closed. Release skips fields that are still null.
            if (!KeyExchangeAPI.NT_SUCCESS(status))
            {
                this.Release();
                throw new CryptographicException(string.Format(Resources.BCryptOpenAlgorithmProvider_FailedFormat, "DH", /*HResult hr: */BCryptKeyDerivation.GetStatusCode(status)));
            }
            // create the exchange key
            status = KeyExchangeAPI.BCryptGenerateKeyPair(this.hAlgorithm, out this.hExchangeKey, DiffieHellmanParameters.ModP2048_256_KeyLength, /*flags*/0);
            if (!KeyExchangeAPI.NT_SUCCESS(status))
            {
                this.Release();
                throw new CryptographicException(string.Format(Resources.BCryptGenerateKeyPair_FailedFormat, status));
            }

            // The parameters must be set after BCryptGenerateKeyPair and before
            // BCryptFinalizeKeyPair, because CNG accepts DHParameters only on a key that is not
            // yet finalized. The header's cbKeyLength (2048 / 8 = 256 bytes) matches the bit
            // length passed to BCryptGenerateKeyPair.
            dhParameters = DiffieHellmanParameters.GetDefaultParameterHeader();
            if ((dhParameters == null) || (dhParameters.IsInvalid()))
            {
                this.Release();
                throw new CryptographicException(Resources.FailedToGetDHDefaultParameters);
            }
            // set the key properties
            status = KeyExchangeAPI.BCryptSetProperty(this.hExchangeKey, "DHParameters", dhParameters.Parameters, dhParameters.Size, /*flags*/0);
            if (!KeyExchangeAPI.NT_SUCCESS(status))
            {
                this.Release();
                throw new CryptographicException(string.Format(Resources.SetDHParameters_FailedFormat, status));
            }

            // Generate the exchange key
            status = KeyExchangeAPI.BCryptFinalizeKeyPair(this.hExchangeKey, /*flags*/0);
            // The public blob can be exported only after finalizing.
            if (!KeyExchangeAPI.NT_SUCCESS(status))
            {
                this.Release();
                throw new CryptographicException(string.Format(Resources.BCryptFinalizeKeyPair_FailedFormat, status));
            }
            // get and persist the public key
            try
            {
                // The public key is exported once here, and PublicKey returns this same instance
                // on every call.
                this.key = DiffieHellmanPublicKey.GetPublicKey(this.hExchangeKey);
            }
            catch (Exception)
            {
                // Closes the handles opened above, then rethrows the original exception with its
                // stack intact.
                this.Release();
                throw;
            }
        }

        /// <summary>
        /// Gets the public key.
        /// </summary>
        /// <value>
        /// The public key.
        /// </value>
        public override DiffieHellmanPublicKey PublicKey
        {
            get { return this.key; }
        }

        /// <summary>
        /// Generate the local secret using the peer's material.
        /// </summary>
        /// <param name="publicKey">The peer's public key.</param>
        /// <param name="keyDerivationDescription">The kdf parameters.</param>
        /// <returns>Local secret.</returns>
        /// <exception cref="ArgumentNullException">publicKey</exception>
        /// <exception cref="DiffieHellmanStateException"></exception>
        /// <exception cref="CryptographicException">
        /// </exception>
        public override byte[] AgreeSecret(DiffieHellmanPublicKey publicKey, KeyDerivationDescription keyDerivationDescription = null)
        {
            // An empty blob is rejected as well as a null one, both with ArgumentNullException.
            if (publicKey == null || publicKey.Key == null || publicKey.Key.Length == 0)
            {
                throw new ArgumentNullException(nameof(publicKey));
            }
            // check to see if resources have been released previously first, in the absence of explicit lock declaration.
            if (this.hAlgorithm == null || this.hExchangeKey == null)
            {
                // Release nulls these handles, so each instance can agree only once; a second
                // call, or a call after Dispose, lands here.
                throw new DiffieHellmanStateException();
            }
            // Declared outside the try so the finally can close whichever handles were actually
            // opened.
            KeyExchangeAPI.SafeBCryptKeyHandle hPublicKey = null;
            KeyExchangeAPI.SafeBCryptSecretHandle hSecret = null;
            try
            {
                // Import the peer's material
                uint status = KeyExchangeAPI.BCryptImportKeyPair(this.hAlgorithm, /*unused*/IntPtr.Zero, "DHPUBLICBLOB", out hPublicKey, publicKey.Key, (uint)publicKey.Key.Length, /*flags:*/ 0);
                if (!KeyExchangeAPI.NT_SUCCESS(status))
                {
                    throw new CryptographicException(string.Format(Resources.BCryptImportKeyPair_FailedFormat, status));
                }
                // The algorithm handle is needed only for the import. It is nulled after closing
                // so Release does not close it again.
                this.hAlgorithm?.Close();
                this.hAlgorithm = null;
                // agree on the exchange key
                status = KeyExchangeAPI.BCryptSecretAgreement(this.hExchangeKey, hPublicKey, out hSecret, /*flags*/0);
                if (!KeyExchangeAPI.NT_SUCCESS(status))
                {
                    this.Release();
                    throw new CryptographicException(string.Format(Resources.BCryptSecretAgreement_FailedFormat, status));
                }
                // Only a description created here is disposed here; a caller-supplied description
                // stays owned by the caller.
                bool isDefault = (keyDerivationDescription == null);
                KeyDerivationDescription lkeyDerivationDescription = isDefault ? new HashKeyDerivationDescription("SHA256") : keyDerivationDescription;
                try
                {
                    // derive the secret using the key derivation function, a SHA256 hash by default
                    uint secretLength;
                    // First call of a two-call pattern: a null output buffer makes CNG report the
                    // required length. With the default SHA256 hash KDF, secretLength becomes 32.
                    status = KeyExchangeAPI.BCryptDeriveKey(hSecret, lkeyDerivationDescription.KeyDerivationFunction, lkeyDerivationDescription.Buffer, /*output shared secret*/
                                                            null, /*size*/0, out secretLength, /*flags*/KeyExchangeAPI.DeriveKeyFlags.None);
                    if (!KeyExchangeAPI.NT_SUCCESS(status))
                    {
                        this.Release();
                        throw new CryptographicException(string.Format(Resources.BCryptDeriveKey_Get_Size_FailedFormat, status));
                    }
                    // The second call fills a buffer of exactly the reported size.
                    byte[] secret = new byte[secretLength];
                    status = KeyExchangeAPI.BCryptDeriveKey(hSecret, lkeyDerivationDescription.KeyDerivationFunction, lkeyDerivationDescription.Buffer, /*output shared secret*/
                                                            secret, secretLength, out secretLength, /*flags*/KeyExchangeAPI.DeriveKeyFlags.None);
                    if (!KeyExchangeAPI.NT_SUCCESS(status))
                    {
                        this.Release();
                        throw new CryptographicException(string.Format(Resources.BCryptDeriveKey_Get_Key_FailedFormat, status));
                    }
                    // After a successful agreement the exchange key and parameters are released,
                    // so this instance cannot agree again.
                    this.Release();
                    return secret;
                }
                finally
                {
                    if (isDefault) { lkeyDerivationDescription.Dispose(); };
                }
            }
            finally
            {
                // Runs on every path, failures included; the null-conditional skips handles that
                // were never created.
                hPublicKey?.Close();
                hSecret?.Close();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Release can run repeatedly because each field is nulled after closing, so Dispose
            // after AgreeSecret is fine.
            this.Release();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        private void Release()
        {
            // Frees the parameter memory first, then the key, and last the provider that created
            // the key.
            if (this.dhParameters != null)
            {
                this.dhParameters.Close();
                this.dhParameters = null;
            }
            if (this.hExchangeKey != null)
            {
                this.hExchangeKey.Close();
                this.hExchangeKey = null;
            }
            if (this.hAlgorithm != null)
            {
                this.hAlgorithm.Close();
                this.hAlgorithm = null;
            }
        }
    }
}
