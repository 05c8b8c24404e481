// Stands in for HMACSHA256Cng of the CLR Security library's Security.Cryptography assembly (an
// HMAC-SHA256 computed through Windows CNG): here the framework's own HMACSHA256 computes it.
namespace Security.Cryptography
{
    using System.Security.Cryptography;

    /// <summary>
    /// HMAC with SHA-256; a new instance gets a random 64-byte key, as HMACSHA256 does.
    /// </summary>
    public sealed class HMACSHA256Cng : HMACSHA256
    {
        public HMACSHA256Cng()
        {
        }

        public HMACSHA256Cng(byte[] key) : base(key)
        {
        }
    }
}
