using System;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.DiffieHellman
{
    /// <summary>
    /// Abstract class that represents the Diffie-Hellman key <see cref="DiffieHellman"/> class and 
    /// defines access methods that will exchange secret with another party.
    /// </summary>
    [HostProtection(MayLeakOnAbort = true)]
    public abstract class DiffieHellman : AsymmetricAlgorithm
    {
        /// <summary>
        /// Gets the public key to exchange with the other party.
        /// </summary>
        public abstract DiffieHellmanPublicKey PublicKey { get; }

        /// <summary>
        /// Exports the asymmetric key to export with the other party.
        /// </summary>
        /// <param name="publicKey">The publicKey for to the other party.</param>
        /// <param name="keyDerivationDescription">A implementation of the <see cref="KeyDerivationDescription"/> class.</param>
        /// <returns>The exported key.</returns>
        public abstract byte[] AgreeSecret(DiffieHellmanPublicKey publicKey, KeyDerivationDescription keyDerivationDescription = null);

        #region Overrides

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Security.Cryptography.AsymmetricAlgorithm" />, and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// When overridden in a derived class, reconstructs an <see cref="T:System.Security.Cryptography.AsymmetricAlgorithm"></see> object from an XML string.
        /// </summary>
        /// <param name="xmlString">The XML string to use to reconstruct an <see cref="T:System.Security.Cryptography.AsymmetricAlgorithm"></see> object.</param>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true" /></PermissionSet>
        public override void FromXmlString(string xmlString)
        {
            // XML import and export are not supported by this base type. Both directions throw.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets a string representing the name of the key exchange algorithm.
        /// </summary>
        public override string KeyExchangeAlgorithm
        {
            // This is the name reported through AsymmetricAlgorithm.KeyExchangeAlgorithm.
            get { return "DiffieHellman"; }
        }

        /// <summary>
        /// Gets a string representing the name of the signature algorithm.
        /// </summary>
        public override string SignatureAlgorithm
        {
            // Diffie-Hellman only agrees keys and does not sign, so the signature algorithm name
            // is reported as empty.
            get { return String.Empty; }
        }

        /// <summary>
        /// When overridden in a derived class, creates a new XML string that represents the current <see cref="T:System.Security.Cryptography.AsymmetricAlgorithm"></see> object.
        /// </summary>
        /// <param name="includePrivateParameters">true to include private parameters; otherwise, false.</param>
        /// <returns>Never returns.</returns>
        /// <exception cref="NotImplementedException">Always thrown.</exception>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true" /></PermissionSet>
        public override string ToXmlString(bool includePrivateParameters)
        {
            // Key material cannot be exported as XML. Use PublicKey to pass the public part to the
            // other party.
            throw new NotImplementedException();
        }

        #endregion Overrides
    }
}
