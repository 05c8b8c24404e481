using Telemetry.TokenStorage;
using System;
using System.Linq;
using Microsoft.Win32;

namespace Telemetry
{
    /// <summary>
    /// Keeps the SHA-256 hash of a token in the registry while the instance lives. Dispose, or the
    /// finalizer, deletes the value, after which Verify returns false.
    /// </summary>
    public class TokenSignature : IDisposable
    {
        private const string RegTokenHash = "HKLM:Software\\Obrotro\\Telemetry[edsign]";

        private const int RandomTokenLength = 128;

        public readonly string Token;

        private bool disposed = false;

        /// <summary>
        /// 128 random bytes encode to 172 Base64 characters.
        /// </summary>
        public TokenSignature() : this(Convert.ToBase64String(HashUtils.GenerateRandomBytes(RandomTokenLength))) {}

        public TokenSignature(string userToken)
        {
            Token = userToken;
            // Overwrites any hash saved earlier, so only the latest instance's token verifies.
            SaveTokenSignature();
        }

        /// <summary>
        /// Save the hash of the user token in the registry.
        /// </summary>
        private void SaveTokenSignature()
        {
            byte[] hash = HashUtils.Sha256Hash(Token);
            RegistryHelpers.SetBinArray(RegTokenHash, hash);
        }

        /// <summary>
        /// Verify if given user token and the token in the registry are the same.
        /// </summary>
        public static bool Verify(string usertoken)
        {
            byte[] savedHash = RegistryHelpers.GetBinArray(RegTokenHash, null);
            if (null == savedHash)
                return false;

            return HashUtils.Sha256Hash(usertoken).SequenceEqual(savedHash);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // This key and value name must stay in step with RegTokenHash; otherwise Dispose
            // leaves the saved hash in place.
            RegistryHelpers.DeleteHKLMValue("Software\\Obrotro\\Telemetry", "edsign");
            disposed = true;
        }

        /// <summary>
        /// To dispose the token signature (stored in registry) after the write action.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TokenSignature()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
    }
}
