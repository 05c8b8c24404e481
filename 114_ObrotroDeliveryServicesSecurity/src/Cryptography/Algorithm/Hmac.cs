namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Diagnostics;
    using Obrotro.DeliveryServices.Security.Properties;
    using global::Security.Cryptography;

    /// <summary>
    /// Tampering detection using a secret secret.
    /// </summary>
    public class Hmac
    {
        /// <summary>
        /// The Crypto Config name for a HMAC Algorithm
        /// </summary>
        public const string CryptoConfigName = "ObrotroStoreFrontHMACAlgorithm";

        /// <summary>
        /// Our message encoding to be consistent in all our usages
        /// </summary>
        private static readonly Encoding Encoder = new UTF8Encoding(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="Hmac"/> class bound to the provided hmac settings.
        /// </summary>
        /// <param name="hmacSettings">The HMAC settings.</param>
        public Hmac(IHmacSettings hmacSettings)
            : this(hmacSettings != null ? hmacSettings.Key : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Hmac"/> class bound to the provided key.
        /// </summary>
        /// <param name="key">The key to use.</param>
        public Hmac(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            this.Key = key;
            this.KeyBytes = Encoder.GetBytes(this.Key);
        }

        /// <summary>
        /// Gets the base-64 encoded contents of the keyvalue.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Gets the bytes of the HMAC key.
        /// </summary>
        private byte[] KeyBytes { get; set; }

        /// <summary>
        /// Gets an instance of the HMAC algorithm
        /// </summary>
        public HMAC Algorithm
        {
            get
            {
                var hmac = (CryptoConfig.CreateFromName(CryptoConfigName) as HMAC) ?? new HMACSHA256Cng();
                hmac.Key = this.KeyBytes;
                return hmac;
            }
        }

        /// <summary>
        /// Gets the base-64 encoded HMAC of <paramref name="valueToHash"/>.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed.</param>
        /// <returns>The base-64 encoded HMAC.</returns>
        public string GetHash(string valueToHash)
        {
            return Convert.ToBase64String(this.GetHashBytes(valueToHash));
        }

        /// <summary>
        /// Gets the bytes of the HMAC of <paramref name="valueToHash"/>.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed.</param>
        /// <returns>The bytes of the HMAC.</returns>
        public byte[] GetHashBytes(string valueToHash)
        {
            if (string.IsNullOrEmpty(valueToHash))
            {
                throw new ArgumentNullException("valueToHash");
            }

            using (var valueMemoryStream = new MemoryStream(Encoder.GetBytes(valueToHash)))
            using (HMAC hmac = this.Algorithm)
            {
                return hmac.ComputeHash(valueMemoryStream);
            }
        }

        /// <summary>
        /// Provides message protection using an HMAC
        /// </summary>
        /// <param name="messageToBeProtected">The message to be protected.  This should contain all the data to be protected and no secrets.</param>
        /// <returns>
        /// Signed contents of the message
        /// </returns>
        /// <exception cref="ArgumentNullException">messageToBeProtected is empty or null</exception>
        /// <exception cref="CryptographicException">Underlying issue with the configured algorithm including a missing or badly configured algorithm.</exception>
        public byte[] IntegrityProtectBytes(byte[] messageToBeProtected)
        {
            if (messageToBeProtected == null || messageToBeProtected.Length == 0)
            {
                throw new ArgumentNullException("messageToBeProtected");
            }

            using (var buffer = new MemoryStream())
            using (var messageStream = new MemoryStream(messageToBeProtected))
            {
                byte[] hash;

                using (HMAC hmac = this.Algorithm)
                {
                    hash = hmac.ComputeHash(messageStream);
                }
                
                messageStream.Position = 0;
                buffer.Write(hash, 0, hash.Length);

                byte[] data = new byte[1024];
                int read;
                do
                {
                    read = messageStream.Read(data, 0, 1024);
                    buffer.Write(data, 0, read);
                } while (read > 0);

                messageStream.Close();

                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Provides message verification of a message using an HMAC
        /// </summary>
        /// <returns>whether the message is valid and what it contained</returns>
        /// <param name="protectedMessage">The signed message which was originally exchanged from the party we want to communicate with.</param>
        /// <param name="originalMessage">If OK, the original content of the message</param>
        /// <exception cref="ArgumentNullException">protectedMessage is null</exception>
        /// <exception cref="CryptographicException">Underlying issue with the configured algorithm including a missing or badly configured algorithm.</exception>
        public bool IntegrityVerify(byte[] protectedMessage, out byte[] originalMessage)
        {
            if (protectedMessage == null)
            {
                throw new ArgumentNullException("protectedMessage");
            }

            originalMessage = null;

            if (protectedMessage.Length == 0)
            {
                return false;
            }

            using (HMAC hmac = this.Algorithm)
            {
                var signature = new byte[HashSize(hmac)];
                bool verified;

                using (var buffer = new MemoryStream(protectedMessage))
                {
                    try
                    {
                        int readSignedBytes = buffer.Read(signature, 0, signature.Length);
                        if (readSignedBytes != signature.Length)
                        {
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.Tracer.WriteWarning(string.Format(CultureInfo.InvariantCulture, "HMAC Failed with error: {0}", e));
                        return false;
                    }

                    byte[] hash = hmac.ComputeHash(buffer);
                    buffer.Position = signature.Length;

                    var data = new byte[1024];
                    using (var originalMessageStream = new MemoryStream())
                    {
                        int read;
                        while ((read = buffer.Read(data, 0, data.Length)) > 0)
                        {
                            originalMessageStream.Write(data, 0, read);
                        }

                        originalMessage = originalMessageStream.ToArray();
                    }

                    verified = HashEquals(hash, signature);
                    if (!verified)
                    {
                        originalMessage = null;
                    }

                    return verified;
                }
            }
        }

        /// <summary>
        /// Provides message protection using a HMAC
        /// </summary>
        /// <param name="messageToBeProtected">The message to be protected.  This should contain all the data to be protected and no secrets.</param>
        /// <returns>Signed contents of the message</returns>
        /// <exception cref="ArgumentNullException">messageToBeProtected is empty or null</exception>
        /// <exception cref="CryptographicException">Underlying issue with the configured algorithm including a missing or badly configured algorithm.</exception>
        public string IntegrityProtect(string messageToBeProtected)
        {
            if (string.IsNullOrEmpty(messageToBeProtected))
            {
                throw new ArgumentNullException("messageToBeProtected");
            }

            return Convert.ToBase64String(this.IntegrityProtectBytes(Encoder.GetBytes(messageToBeProtected)));
        }

        /// <summary>
        /// Provides message verification of a message using a HMAC.
        /// </summary>
        /// <param name="signedMessage">The signed message which was originally exchanged from the party we want to communicate with.  Not secret.  May have been tampered with.</param>
        /// <param name="originalMessage">If OK, the original content of the message</param>
        /// <returns>
        /// Whether the message is valid and what it contained.
        /// </returns>
        /// <exception cref="ArgumentNullException">signedMessage is null</exception>
        /// <exception cref="CryptographicException">Underlying issue with the configured algorithm including a missing or badly configured algorithm.</exception>
        public bool IntegrityVerify(string signedMessage, out string originalMessage)
        {
            if (signedMessage == null)
            {
                throw new ArgumentNullException("signedMessage");
            }

            originalMessage = string.Empty;

            if (signedMessage.Length == 0)
            {
                return false;
            }

            byte[] protectedMessage;
            try
            {
                protectedMessage = Convert.FromBase64String(signedMessage);
            }
            catch (FormatException)
            {
                Trace.Tracer.WriteWarning(string.Format(CultureInfo.InvariantCulture, "[HmacBase.Verify] Invalid signed message is not Base64: {0}", signedMessage));
                return false;
            }

            byte[] originalMessageBytes;
            if (!this.IntegrityVerify(protectedMessage, out originalMessageBytes))
            {
                return false;
            }

            originalMessage = Encoder.GetString(originalMessageBytes);
            return true;
        }

        /// <summary>
        /// Securely determines whether computed signature is equal to the stored one.
        /// </summary>
        /// <param name="computedHash">The computed signature.</param>
        /// <param name="storedHash">The stored signature.</param>
        /// <returns>The result of the operation.</returns>
        private static bool HashEquals(byte[] computedHash, byte[] storedHash)
        {
            // NOTE: every byte is compared instead of using Array.Equals, as Array.Equals terminates prematurely and this would introduce a timing attack
            // https://www.owasp.org/index.php/Testing_for_Insecure_Randomness_%28OTG-CRYPST-003%29#Timing_Response
            byte diff = 0;
            for (uint i = 0; i < computedHash.Length; ++i)
            {
                diff |= (byte)(computedHash[i] ^ storedHash[i]);
            }

            return diff == 0;
        }

        /// <summary>
        /// Gets the size of the hash that will be produced by the specified algorithm
        /// </summary>
        /// <param name="algorithm">The algorithm.</param>
        /// <returns>The result of the operation.</returns>
        private static long HashSize(HMAC algorithm)
        {
            return algorithm.HashSize >> 3;
        }
    }
}
