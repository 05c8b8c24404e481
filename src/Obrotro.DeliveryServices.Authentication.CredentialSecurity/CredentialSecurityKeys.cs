// The credential security calls of the cloud authenticators (306, 130), which name the class under Obrotro.Security:
// a random key, its hash as the ticket's id and the password encrypted under the key, as base64 text, handed on to
// the suite's CredentialSecurity.
using System;

namespace Obrotro.Security
{
    public static class CredentialSecurity
    {
        /// <summary>A new random key, as base64.</summary>
        public static string GenerateKey()
        {
            return DeliveryServices.Authentication.CredentialSecurity.CredentialSecurity.CreateTicket();
        }

        /// <summary>The SHA-256 hash of the key, as base64.</summary>
        public static string HashKey(string key)
        {
            return Convert.ToBase64String(DeliveryServices.Authentication.CredentialSecurity.CredentialSecurity.HashTicket(key));
        }

        /// <summary>The data encrypted under the key (the IV, then the ciphertext), as base64.</summary>
        public static string Encrypt(string key, string data)
        {
            return Convert.ToBase64String(DeliveryServices.Authentication.CredentialSecurity.CredentialSecurity.Encrypt(key, data));
        }
    }
}
