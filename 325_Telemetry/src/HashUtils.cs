/*
 * Hashes text as UTF-8 bytes with SHA-256, giving 32 bytes, and fills a new array of the requested
 * length from the cryptographic random generator.
 */
using System.Security.Cryptography;
using System.Text;

namespace Telemetry
{
    public class HashUtils
    {
        public static byte[] Sha256Hash(string clearText)
        {
            var hashFunc = new SHA256CryptoServiceProvider();
            byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
            return hashFunc.ComputeHash(clearBytes);
        }

        public static byte[] GenerateRandomBytes(int length)
        {
            // A length of 0 gives an empty array; a negative length throws when the array is
            // created.
            var bytes = new byte[length];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
                return bytes;
            }
        }
    }
}
