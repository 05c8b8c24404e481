/*
 * Stores and retrieves encrypted secrets in the credential wallet supplied by
 * CredentialWalletLocator. StorePassword generates a fresh key, encrypts the password and stores
 * the UTF-8 ciphertext. It returns the base64 wallet index, the base64 key and the expiry as claim
 * properties. GetPassword or GetAndDecrypt takes those values back, looks up the entry, decodes it
 * and decrypts it with the key; Delete removes the entry. The key is never stored in the wallet,
 * so the caller must keep the returned dictionary to read the secret again. Every operation
 * fetches the wallet anew and throws CredentialWalletException if none is available.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;

    using Obrotro.DeliveryServices.CredentialWallet.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
    using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

    [Localizable(false)]
    public static class CredentialWalletImpl
    {
        /// <summary>
        /// UTF-8 without a byte-order mark, so the stored bytes round-trip exactly through GetBytes
        /// and GetString.
        /// </summary>
        private static readonly UTF8Encoding ENCODING = new UTF8Encoding(false);

        public static WalletRecord Store(string encryptedData, TimeSpan suggestedLifetime)
        {
            // Takes ciphertext text, not plaintext. The returned record's index and expiry are
            // what callers need later to find the entry.
            return GetCredentialWallet().Store(ENCODING.GetBytes(encryptedData), suggestedLifetime);
        }

        //To obtain the decrypted data reference or the encrypted data and retrieves the references stored in the wallet.
        //Once the data has been retrieved it is safe to delete it.
        public static string GetAndDecrypt(
            string walletReference
            , string keyData
            , DateTime expires
        )
        {
            if (string.IsNullOrEmpty(walletReference))
            {
                throw new ArgumentNullException("walletReference");
            }

            ICredentialWallet cw = GetCredentialWallet();
            Entry entry;
            try
            {
                // The reference is the base64 text of the wallet index bytes; Convert throws
                // FormatException on malformed base64, and that is not caught here.
                entry = cw[new Index(Convert.FromBase64String(walletReference))];
            }
            catch (KeyNotFoundException)
            {
                ClaimsSpecializationsTracer.Tracer.WriteWarning("Failed to retrieve encrypted data from Credential Wallet for index: " + walletReference);
                // Rethrows the original KeyNotFoundException after the warning, whereas
                // GetPassword wraps it in PasswordNotFoundException.
                throw;
            }

            var passwordData = ENCODING.GetString(entry.EncryptedPassword);

            // Empty decoded ciphertext is treated as undecodable data and reported before any
            // decryption is tried.
            if (string.IsNullOrEmpty(passwordData))
            {
                ClaimsSpecializationsLogger.NotDecoded();
                throw new CredentialWalletException(Resources.NotDecoded);
            }

            // keyData is expected to be the base64 key string that StorePassword returned
            // alongside the reference.
            string decryptString = SymmetricCipher.DecryptString(passwordData, keyData.FromBase64String());

            // A null result from the cipher means decryption failed, and it is logged under a
            // different event from the decoding failure above.
            if (decryptString == null)
            {
                ClaimsSpecializationsLogger.NotDeciphered();
                throw new CredentialWalletException(Resources.NotDeciphered);
            }

            return decryptString;
        }

        //To delete the decrypted reference or the encrypted data from the wallet.
        public static void Delete(string walletReference)
        {
            if (string.IsNullOrEmpty(walletReference))
            {
                throw new ArgumentNullException("walletReference");
            }

            // Uses the same base64 index encoding as the lookup methods, so a reference from
            // StorePassword deletes the matching entry.
            GetCredentialWallet().Delete(new Index(Convert.FromBase64String(walletReference)));
        }

        public static Dictionary<string, string> StorePassword(string password, TimeSpan suggestedLifetime)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // A new key is made on each call, so every stored password has its own key.
            byte[] keyData = SymmetricCipher.GenerateNewKeyData();
            var encryptString = SymmetricCipher.EncryptString(password, keyData, false);
            // If encryption yields nothing or the key is empty, nothing is stored and null is
            // returned, so callers must check for null.
            if (!string.IsNullOrEmpty(encryptString) && keyData != null && keyData.Length != 0)
            {
                WalletRecord record = Store(encryptString, suggestedLifetime);

                // The expiry is written in UTC round-trip "o" format, so it can be parsed back
                // without losing precision or time zone.
                return new Dictionary<string, string>()
                    {
                        {HasPasswordClaim.WalletReferenceProperty, Convert.ToBase64String(record.Index.InnerIndex)},
                        {HasPasswordClaim.KeyProperty, keyData.GetBase64String()},
                        {HasPasswordClaim.ExpiryProperty, record.Expires.ToUniversalTime().ToString("o")}
                    };
            }
            return null;
        }

        //To obtain the decrypted data reference or the encrypted data and retrieves the references stored in the wallet.
        //Once the data has been retrieved it is safe to delete it.
        public static string GetPassword(
            string walletReference
            , string keyData
            , DateTime expires
        )
        {
            if (string.IsNullOrEmpty(walletReference))
            {
                throw new ArgumentNullException("walletReference");
            }

            ICredentialWallet cw = GetCredentialWallet();
            Entry entry;
            string passwordData;
            try
            {
                entry = cw[new Index(Convert.FromBase64String(walletReference))];
                // A null entry is turned into KeyNotFoundException, so a missing key and a null
                // result take the same catch path.
                if (entry == null)
                {
                    throw new KeyNotFoundException();
                }
            }
            catch (KeyNotFoundException ex)
            {
                // It is possible that a reference may not be found, in terms of the claim being a former one. 
                // As such it will be logged as a warning and the Specialization's method will be resolved by an 
                // alternate one.
                ClaimsSpecializationsTracer.Tracer.WriteWarning("Failed to retrieve encrypted password from Credential Wallet for index: " + walletReference);

                // The original exception is kept as the inner exception, and this type lets
                // callers tell a missing reference apart from a decryption failure.
                throw new PasswordNotFoundException(Resources.FailedToRetrievePassword, ex);
            }
            // Null bytes become null, so the emptiness check below rejects them rather than
            // passing null to GetString.
            passwordData = null != entry.EncryptedPassword ? ENCODING.GetString(entry.EncryptedPassword) : null;

            // consider an empty password to be bad
            if (string.IsNullOrEmpty(passwordData))
            {
                ClaimsSpecializationsLogger.PasswordNotDecoded();
                throw new CredentialWalletException(Resources.PasswordNotDecoded);
            }

            // This catch covers everything in the try, including the CredentialWalletException
            // thrown for a null result. On that path PasswordNotDeciphered is logged twice and a
            // new exception wrapping the first is thrown.
            try
            {
                var decryptString = SymmetricCipher.DecryptString(passwordData, keyData.FromBase64String());
                if (decryptString != null)
                {
                    return decryptString;
                }
                
                ClaimsSpecializationsLogger.PasswordNotDeciphered();
                throw new CredentialWalletException(Resources.PasswordNotDeciphered);
            }
            catch (Exception ex)
            {
                ClaimsSpecializationsTracer.Tracer.WriteError("Failed to decypher password from Credential Wallet for index: " + walletReference + ", due to exception: " + ex);
                ClaimsSpecializationsLogger.PasswordNotDeciphered();
                throw new CredentialWalletException(Resources.PasswordNotDeciphered, ex);
            }
        }

        //To delete the decrypted reference or the encrypted data from the wallet.
        public static void DeletePassword(string walletReference)
        {
            // Passwords share the same wallet entries as other data, so deletion is identical.
            Delete(walletReference);
        }

        private static ICredentialWallet GetCredentialWallet()
        {
            // The wallet is looked up on every call and not cached in this class.
            var cw = CredentialWalletLocator.Wallet;
            if (cw == null)
            {
                ClaimsSpecializationsLogger.FailedToFindWallet();
                throw new CredentialWalletException(Resources.FailedToFindWallet);
            }
            return cw;
        }
    }
}
