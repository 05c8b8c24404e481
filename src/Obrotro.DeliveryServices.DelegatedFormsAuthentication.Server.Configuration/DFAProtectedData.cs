// The suite's protection of delegated forms authentication data (trusted clients' passphrases):
// AES with a random key kept in a key file beside the configuration file that the data belongs to.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration
{
    public class DFAProtectedData
    {
        private readonly string keyFile;

        /// <param name="configLocation">The configuration file whose key protects the data.</param>
        public DFAProtectedData(string configLocation)
        {
            if (string.IsNullOrEmpty(configLocation)) throw new ArgumentNullException("configLocation");
            keyFile = configLocation + ".dfakey";
        }

        /// <summary>Encrypts the text; the key file is made on first use.</summary>
        public string Protect(string data)
        {
            if (!File.Exists(keyFile))
            {
                var newKey = new byte[32];
                using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(newKey);
                File.WriteAllText(keyFile, Convert.ToBase64String(newKey));
            }
            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(data);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var result = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, aes.IV.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        /// <summary>Decrypts text made by Protect with the same configuration file.</summary>
        public string Unprotect(string data)
        {
            var bytes = Convert.FromBase64String(data);
            using (var aes = CreateAes())
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length));
                }
            }
        }

        private Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(File.ReadAllText(keyFile));
            return aes;
        }
    }
}
