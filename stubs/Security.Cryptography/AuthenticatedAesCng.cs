// Stands in for AuthenticatedAesCng of the CLR Security library's Security.Cryptography assembly (AES-GCM through
// Windows CNG): here BouncyCastle's GCM mode computes it.
namespace Security.Cryptography
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Crypto.Modes;
    using Org.BouncyCastle.Crypto.Parameters;

    /// <summary>The chaining modes of an authenticated cipher.</summary>
    public enum CngChainingMode
    {
        Gcm
    }

    /// <summary>An encryptor that gives the authentication tag once its final block is done.</summary>
    public interface IAuthenticatedCryptoTransform : ICryptoTransform
    {
        byte[] GetTag();
    }

    /// <summary>AES in GCM mode with a 128-bit tag over the ciphertext and the authenticated data.</summary>
    public sealed class AuthenticatedAesCng : IDisposable
    {
        public CngChainingMode CngMode { get; set; }

        public byte[] Key { get; set; }

        public byte[] IV { get; set; }

        public byte[] AuthenticatedData { get; set; }

        /// <summary>The tag a decryptor checks.</summary>
        public byte[] Tag { get; set; }

        public IAuthenticatedCryptoTransform CreateAuthenticatedEncryptor() => new GcmTransform(this, true);

        public ICryptoTransform CreateDecryptor() => new GcmTransform(this, false);

        public void Dispose()
        {
        }

        /// <summary>Collects the input and runs GCM over it at the final block; a wrong tag throws.</summary>
        private sealed class GcmTransform : IAuthenticatedCryptoTransform
        {
            private const int TagBytes = 16;

            private readonly GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());

            private readonly MemoryStream input = new MemoryStream();

            private readonly bool encrypt;

            private byte[] tag;

            public GcmTransform(AuthenticatedAesCng aes, bool encrypt)
            {
                this.encrypt = encrypt;
                cipher.Init(encrypt, new AeadParameters(new KeyParameter(aes.Key), TagBytes * 8, aes.IV, aes.AuthenticatedData));
                if (!encrypt)
                {
                    tag = aes.Tag;
                }
            }

            public int InputBlockSize => 1;

            public int OutputBlockSize => 1;

            public bool CanTransformMultipleBlocks => true;

            public bool CanReuseTransform => false;

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                input.Write(inputBuffer, inputOffset, inputCount);
                return 0;
            }

            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                input.Write(inputBuffer, inputOffset, inputCount);
                if (!encrypt)
                {
                    input.Write(tag, 0, tag.Length);
                }

                var data = input.ToArray();
                var output = new byte[cipher.GetOutputSize(data.Length)];
                try
                {
                    var length = cipher.ProcessBytes(data, 0, data.Length, output, 0);
                    length += cipher.DoFinal(output, length);
                    if (!encrypt)
                    {
                        return output;
                    }

                    tag = new byte[TagBytes];
                    Array.Copy(output, length - TagBytes, tag, 0, TagBytes);
                    var cipherText = new byte[length - TagBytes];
                    Array.Copy(output, cipherText, cipherText.Length);
                    return cipherText;
                }
                catch (InvalidCipherTextException ex)
                {
                    throw new CryptographicException(ex.Message, ex);
                }
            }

            public byte[] GetTag() => tag;

            public void Dispose()
            {
            }
        }
    }
}
