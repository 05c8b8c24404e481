using System;
using System.Collections.Generic;
using System.Text;

using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using ag = Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using aa = Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange;
using se = System.Security.Cryptography;


namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia
{
    /// <summary>
    /// Implements the server side handler of the RalbeTia key exchange method.
    /// </summary>
    public class RalbeTiaKeyExchangeHandler : IKeyExchangeHandler
    {
        /// <summary>
        /// Gets the key derivation label.
        /// </summary>
        public const string Label = "ObrotroKeyTransport";

        /// <summary>
        /// The size in bytes of each derived key.
        /// </summary>
        private const int KeySizeInBytes = 16;

        /// <summary>
        /// The size in bytes of the derived IV.
        /// </summary>
        private const int IVSizeInBytes = 16;

        /// <summary>
        /// A byte array containing the pre-shared key.
        /// </summary>
        private readonly byte[] Secret;

        /// <summary>
        /// The context used in the key derivation function.
        /// </summary>
        private readonly string Context;

        /// <summary>
        /// A base-64 string representation of the server's random 16 byte value.
        /// </summary>
        private readonly string ServerPublic;

        /// <summary>
        /// The ID of the server.
        /// </summary>
        private readonly string ServerId;

        /// <summary>
        /// The ID of the client, passed to the constructor as a parameter.
        /// </summary>
        private readonly string ClientId;

        /// <summary>
        /// Initializes a new instance of the <see cref="RalbeTiaKeyExchangeHandler"/> class.
        /// </summary>
        /// <param name="secret">The pre-shared key.</param>
        /// <param name="parameters">Collection of parameters passed by the client.</param>
        public RalbeTiaKeyExchangeHandler(byte[] secret, string serverId, IDictionary<string, string> parameters)
        {
            // An empty key is refused as well as a null one, both reported as a null argument.
            if (secret == null || secret.Length == 0)
            {
                throw new ArgumentNullException("secret");
            }

            // All three client parameters must be present before any is read, so the indexers
            // below cannot throw for a missing key.
            if (parameters == null || !parameters.ContainsKey("public") || !parameters.ContainsKey("clientid") || !parameters.ContainsKey("serverid"))
            {
                throw new ArgumentOutOfRangeException("parameters");
            }

            // The serverId argument is only checked here; the stored ServerId is taken from the
            // client's parameters.
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException("serverId");
            }

            this.Secret = secret;

            this.ClientId = parameters["clientid"];
            if (string.IsNullOrEmpty(this.ClientId))
            {
                throw new ArgumentOutOfRangeException("parameters");
            }

            // The factory has already matched this value against its expected server ID, ignoring
            // case, so the header echoes the client's spelling.
            this.ServerId = parameters["serverid"];
            if (string.IsNullOrEmpty(this.ServerId))
            {
                throw new ArgumentOutOfRangeException("parameters");
            }

            // A fresh random server value is made for each handler, so two exchanges with the same
            // client and secret still derive different keys.
            this.ServerPublic = GeneratePublic();
            // The context is "clientPublic:serverPublic"; if the client's public value is empty it
            // becomes null and key derivation in CreateCipher is left to fail.
            this.Context = GetContext(parameters["public"], this.ServerPublic);
        }

        /// <summary>
        /// Gets the response header value.
        /// </summary>
        /// <returns>The value of the header.</returns>
        public string GetResponseHeader()
        {
            return CreateHeaderValue(this.ServerPublic, this.ClientId, this.ServerId);
        }

        /// <summary>
        /// Creates the string cipher.
        /// </summary>
        /// <returns>An instance of <see cref="Obrotro.DeliveryServices.Security.Cryptography.Algorithm.IStringCipher"/> if key derivation was successful; otherwise, null.</returns>
        public ag.IStringCipher CreateCipher()
        {
            // Any failure in derivation or cipher setup is turned into a null return, so callers
            // must check for null rather than catch.
            try
            {
                using (se.DeriveBytes keyDerivationAlgorithm = aa.SP800108.SP800108Factory.Create(Label, this.Context, this.Secret))
                {
                    // One derivation of 48 bytes (16 + 16 + 16) is split in order: bytes 0-15 the
                    // AES key, 16-31 the IV, 32-47 the HMAC key. Changing the sizes or order
                    // changes every key, and the client must split the same way.
                    byte[] bytes = keyDerivationAlgorithm.GetBytes(KeySizeInBytes * 2 + IVSizeInBytes);
                    byte[] aesKey = new byte[KeySizeInBytes];
                    Buffer.BlockCopy(bytes, 0, aesKey, 0, KeySizeInBytes);
                    byte[] aesIV = new byte[IVSizeInBytes];
                    Buffer.BlockCopy(bytes, KeySizeInBytes, aesIV, 0, IVSizeInBytes);
                    byte[] hmacKey = new byte[KeySizeInBytes];
                    Buffer.BlockCopy(bytes, KeySizeInBytes + IVSizeInBytes, hmacKey, 0, KeySizeInBytes);

                    return new ag.StringSessionCipher(aesKey, hmacKey, aesIV);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the header value.
        /// </summary>
        /// <param name="publicString">A base-64 string representation of the random value of the server.</param>
        /// <param name="clientId">The client ID, passed to the constructor as a parameter.</param>
        /// <param name="serverId">The ID of the server.</param>
        /// <returns>The generated header value.</returns>
        public static string CreateHeaderValue(string publicString, string clientId, string serverId)
        {
            // Produces, for example: RalbeTia public="abc="; clientid="c1";
            // serverid="shop.example". The parameter names are the factory's constants, so the
            // client parses the same names it sent.
            return string.Format("{0} {1}=\"{2}\"; {3}=\"{4}\"; {5}=\"{6}\"", RalbeTiaKeyExchangeHandlerFactory.ExchangeMethod, RalbeTiaKeyExchangeHandlerFactory.PublicParameterName, publicString, RalbeTiaKeyExchangeHandlerFactory.ClientIdParameterName, clientId, RalbeTiaKeyExchangeHandlerFactory.ServerIdParameterName, serverId);
        }

        /// <summary>
        /// Generates the public string.
        /// </summary>
        /// <returns>A string whose value is set to the base 64 representation of a random 16 byte value.</returns>
        public static string GeneratePublic()
        {
            // 16 random bytes, which base 64 encodes as 24 characters.
            return Obrotro.DeliveryServices.Security.Cryptography.Algorithms.GetBase64String(GetRandomBytes(16));
        }

        /// <summary>
        /// Generates the IV.
        /// </summary>
        /// <returns>An array of bytes with 16 elements.</returns>
        public static byte[] GenerateIV()
        {
            return GetRandomBytes(16);
        }

        /// <summary>
        /// Generates an array of random bytes.
        /// </summary>
        /// <param name="numberOfBytes">The number of bytes to return.</param>
        /// <returns>An array of random bytes with the specified number of elements.</returns>
        public static byte[] GetRandomBytes(int numberOfBytes)
        {
            ag.RandomGenerator provider = new ag.RandomGenerator();
            try
            {
                // The second argument is passed as false, as the library's call requires here.
                return provider.GetRandomBytes(numberOfBytes, false);
            }
            finally
            {
                // Disposed in finally so the generator is released even when generation throws.
                ag.RandomGenerator.DisposeAlgorithm(provider);
            }
        }

        /// <summary>
        /// Gets the context used in the key derivation function.
        /// </summary>
        /// <param name="clientPublic">The public value on the client.</param>
        /// <param name="serverPublic">The public value on the server.</param>
        /// <returns>The concatenated public values or null if parameters are null or empty.</returns>
        private static string GetContext(string clientPublic, string serverPublic)
        {
            if (!string.IsNullOrEmpty(clientPublic) && !string.IsNullOrEmpty(serverPublic))
            {
                // The client's value comes first; both sides must use the same order or the
                // derived keys differ.
                return string.Format("{0}:{1}", clientPublic, serverPublic);
            }

            return null;
        }
    }
}
