namespace Obrotro.DeliveryServices.Security.Cryptography
{
    using System;
    using System.Text;
    using Algorithm;


    /// <summary>
    /// Sharing our one true UTF8 encoder.
    /// </summary>
    public static class Algorithms
    {
        /// <summary>
        /// Gets our encoder.
        /// </summary>
        private static readonly Encoding Encoder = new UTF8Encoding(false);


        /// <summary>
        /// The specific version of the hash algorithm being used.
        /// </summary>
        private static readonly Algorithm.Hash HashAlgorithm = new Hash();


        /// <summary>
        /// gets the class used to generate cryptographically secure random data
        /// </summary>
        private static readonly Algorithm.RandomGenerator Random = new Algorithm.RandomGenerator();


        /// <summary>
        /// gets the class used for asymmetric encryption
        /// </summary>
        private static readonly Algorithm.AsymmetricCipher AsymmetricCipherAlogrithm = new Algorithm.AsymmetricCipher();

        /// <summary>
        /// gets the class used for symmetric encryption
        /// </summary>
        private static readonly Algorithm.SymmetricCipher SymmetricCipherAlgorithm = new Algorithm.SymmetricCipher();

        /// <summary>
        /// Each property returns the same instance for the life of the process, shared by all
        /// callers.
        /// </summary>
        public static Algorithm.Hash Hash
        {
            get { return HashAlgorithm; }
        }

        public static Algorithm.RandomGenerator RandomNumberGenerator
        {
            get { return Random; }
        }

        public static Algorithm.AsymmetricCipher AsymmetricCipher
        {
            get { return AsymmetricCipherAlogrithm; }
        }

        public static Algorithm.SymmetricCipher SymmetricCipher
        {
            get { return SymmetricCipherAlgorithm; }
        }

        /// <summary>
        /// Converts a string to a byte array using this algorithm set's encoder.
        /// </summary>
        public static byte[] GetBytes(this string toConvert)
        {
            // Null throws ArgumentNullException. No BOM is added.
            return Encoder.GetBytes(toConvert);
        }

        /// <summary>
        /// Converts a byte array to a string using this algorithm set's encoder.
        /// </summary>
        public static string GetString(this byte[] toConvert)
        {
            // This encoding does not throw on invalid byte sequences. They decode as U+FFFD
            // instead.
            return Encoder.GetString(toConvert);
        }

        /// <summary>
        /// Converts a byte array to a base64 string.
        /// </summary>
        public static string GetBase64String(this byte[] toConvert)
        {
            // Standard base64 with padding.
            return Convert.ToBase64String(toConvert);
        }

        /// <summary>
        /// Converts a base64 string into a byte array.
        /// </summary>
        public static byte[] FromBase64String(this string toConvert)
        {
            // Throws FormatException on text that is not valid base64.
            return Convert.FromBase64String(toConvert);
        }
    }
}
