using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using System;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.PlainText
{
  /// <summary>
  /// A string cipher that does no encryption
  /// </summary>
  public class PlainTextStringCipher : IStringCipher
  {
    /// <summary>
    /// UTF-8 without a byte order mark, so the encoded bytes hold only the text itself.
    /// </summary>
    public static readonly Encoding DefaultEncoding = new UTF8Encoding(false); // no BOM

    public PlainTextStringCipher(Encoding encoding = null)
    {
      // A null encoding falls back to UTF-8 without a BOM.
      Encoding = encoding ?? DefaultEncoding;
    }

    /// <summary>
    /// The encoding that is currently being used in this cipher.
    /// </summary>
    public Encoding Encoding { get; private set; }

    /// <summary>
    /// Dispose the object.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Encrypt the string. Actually just encodes the string in Base64.
    /// </summary>
    /// <param name="toEncrypt">The string to encrypt.</param>
    /// <returns>The base64 encoded version of toEncrypt.</returns>
    public string Encrypt(string toEncrypt)
    {
      if (toEncrypt == null)
      {
        throw new ArgumentNullException("toEncrypt");
      }

      // The output is only Base64 of the encoded bytes. For example, "hi" becomes "aGk=". Anyone
      // can read it back.
      return Encoding.GetBytes(toEncrypt).ToBase64();
    }

    /// <summary>
    /// Decrypt the string. Actually just base64 decodes it.
    /// </summary>
    /// <param name="toDecrypt">The base64 encoded string to decode.</param>
    /// <returns>The decoded string.</returns>
    public string Decrypt(string toDecrypt)
    {
      // Empty input is also rejected here, with ArgumentNullException, while Encrypt accepts an
      // empty string. Encrypting "" therefore gives a value that Decrypt refuses.
      if (string.IsNullOrEmpty(toDecrypt))
      {
        throw new ArgumentNullException("toDecrypt");
      }

      return Encoding.GetString(toDecrypt.FromBase64());
    }

    /// <summary>
    /// The raw variants skip Base64 and return or take the plain encoded bytes.
    /// </summary>
    public byte[] EncryptRaw(string toEncrypt)
    {
      if (toEncrypt == null)
      {
        throw new ArgumentNullException("toEncrypt");
      }

      return Encoding.GetBytes(toEncrypt);
    }

    public string DecryptRaw(byte[] toDecrypt)
    {
      if (toDecrypt == null)
      {
        throw new ArgumentNullException("toDecrypt");
      }

      return Encoding.GetString(toDecrypt);
    }
  }
}
