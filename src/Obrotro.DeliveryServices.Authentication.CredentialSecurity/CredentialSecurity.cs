// The suite's credential security (written from its callers in 321): logon data for a launch is encrypted
// under a fresh random ticket; the ticket goes to the machine by the farm, the data and the ticket's hash by the client.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.CredentialSecurity
{
    /// <summary>The versions of the encryption; a farm is told which one the data uses.</summary>
    public enum CredentialSecurityVersion
    {
        /// <summary>AES-256-CBC with a random IV before the ciphertext, under a key derived from the ticket.</summary>
        Aes256CbcV1 = 1
    }

    public static class CredentialSecurity
    {
        private const int TicketBytes = 32;
        private static readonly byte[] KeyLabel = Encoding.ASCII.GetBytes("credential-security-key");

        public static CredentialSecurityVersion VersionToUse
        {
            get { return CredentialSecurityVersion.Aes256CbcV1; }
        }

        /// <summary>A new random ticket, as base64.</summary>
        public static string CreateTicket()
        {
            var bytes = new byte[TicketBytes];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes);
        }

        /// <summary>The SHA-256 hash of the ticket: it names the ticket without giving the key away.</summary>
        public static byte[] HashTicket(string ticket)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(TicketToBytes(ticket));
            }
        }

        /// <summary>The UTF-8 data encrypted under the ticket: the IV, then the ciphertext.</summary>
        public static byte[] Encrypt(string ticket, string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            try
            {
                using (var aes = CreateAes(ticket))
                {
                    aes.GenerateIV();
                    using (var output = new MemoryStream())
                    {
                        output.Write(aes.IV, 0, aes.IV.Length);
                        using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            var plain = Encoding.UTF8.GetBytes(data);
                            crypto.Write(plain, 0, plain.Length);
                        }
                        return output.ToArray();
                    }
                }
            }
            catch (CryptographicException e)
            {
                throw new CredentialSecurityException("The data could not be encrypted.", e);
            }
        }

        /// <summary>The key is an HMAC of a fixed label under the ticket, so the ticket's hash doesn't reveal it.</summary>
        private static Aes CreateAes(string ticket)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var hmac = new HMACSHA256(TicketToBytes(ticket)))
            {
                aes.Key = hmac.ComputeHash(KeyLabel);
            }
            return aes;
        }

        private static byte[] TicketToBytes(string ticket)
        {
            if (string.IsNullOrEmpty(ticket))
            {
                throw new ArgumentNullException("ticket");
            }
            return Encoding.UTF8.GetBytes(ticket);
        }
    }

    public class CredentialSecurityException : Exception
    {
        public CredentialSecurityException(string message, Exception cause) : base(message, cause)
        {
        }
    }
}
