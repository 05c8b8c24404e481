/*
 * Encrypts and decrypts strings, either as string text or as raw bytes; it is IDisposable, so
 * callers should dispose it.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;

    public interface IStringCipher : IDisposable
    {
        string Encrypt(string toEncrypt);

        string Decrypt(string toDecrypt);

        byte[] EncryptRaw(string toEncrypt);

        string DecryptRaw(byte[] toDecrypt);
    }
}
