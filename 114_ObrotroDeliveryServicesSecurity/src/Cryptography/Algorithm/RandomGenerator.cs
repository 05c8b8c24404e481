namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography;

    /// <summary>
    /// Random number generator type class.
    /// 
    /// FIPS certified algorithms are supported via crypto.config entries.
    /// </summary>
    public class RandomGenerator
    {
        /// <summary>
        /// The Crypto Config name to use for a Random Number Generator (RNG)
        /// </summary>
        public const string CryptoConfigName = "ObrotroStoreFrontRNG";

        /// <summary>
        /// The maximum value with a 4 byte unsigned integer (uint)
        /// </summary>
        private const ulong fullRange = 0xFFFFFFFF;

        /// <summary>
        /// Gets an instance of the RNG
        /// </summary>
        public RandomNumberGenerator Algorithm
        {
            get
            {
                return (CryptoConfig.CreateFromName(CryptoConfigName) as RandomNumberGenerator) ?? new RNGCryptoServiceProvider();
            }
        }

        /// <summary>
        /// Generates a base64 encoded string of random bytes
        /// </summary>
        /// <param name="numberOfRandomBytes">The number of random bytes to generate</param>
        /// <returns>A base-64 encoded string representing the requested number of random bytes</returns>
        public string GetRandomString(int numberOfRandomBytes)
        {
            return Convert.ToBase64String(this.GetRandomBytes(numberOfRandomBytes, false));
        }

        /// <summary>
        /// Returns a buffer filled with random bytes
        /// </summary>
        /// <param name="numberOfRandomBytes">The number of random bytes to generate</param>
        /// <param name="onlyNonZero">include zero's (false, the default) in the returned bytes or exclude them true</param>
        /// <returns>An array of bytes containing random data</returns>
        public byte[] GetRandomBytes(int numberOfRandomBytes, bool onlyNonZero = false)
        {
            if (numberOfRandomBytes < 0)
            {
                throw new ArgumentOutOfRangeException("numberOfRandomBytes");
            }

            byte[] buffer = new byte[numberOfRandomBytes];
            this.FillRandomBytes(buffer, onlyNonZero);
            return buffer;
        }

        /// <summary>
        /// Fills a buffer with random bytes
        /// </summary>
        /// <param name="buffer">The buffer to fill with random bits</param>
        /// <param name="onlyNonZero">include zero's (false, the default) in the returned bytes or exclude them true</param>
        public void FillRandomBytes(byte[] buffer, bool onlyNonZero = false)
        {
            RandomNumberGenerator rngAlgorithm = this.Algorithm;
            try
            {
                if (onlyNonZero)
                {
                    rngAlgorithm.GetNonZeroBytes(buffer);
                    return;
                }

                rngAlgorithm.GetBytes(buffer);
            }
            finally
            {
                DisposeAlgorithm(rngAlgorithm);
            }
        }

        /// <summary>
        /// Generates a random number within a range.
        /// </summary>
        /// <param name="minimum">This is a inclusive range minimum, which is returnable.</param>
        /// <param name="maximum">The (exclusive) range maximum.</param>
        /// <returns>A random number within a range.</returns>
        public int Next(int minimum, int maximum)
        {
            if (maximum <= minimum)
            {
                throw new ArgumentOutOfRangeException("minimum");
            }

            ulong range = unchecked((ulong)maximum - (ulong)minimum);

            uint random;
            do
            {
                random = BitConverter.ToUInt32(this.GetRandomBytes(4), 0);
            }
            while (!IsValidRandom(random, range));

            return unchecked(minimum + (int)(random % range));
        }

        /// <summary>
        /// Checks there is no modulo bias in the uniform random distribution.
        /// </summary>
        /// <param name="random">The generated random number.</param>
        /// <param name="range">The range to ensure a valid number within.</param>
        /// <returns>Whether a specified random number is valid within a specified range.</returns>
        private static bool IsValidRandom(uint random, ulong range)
        {
            return (random < (range * (fullRange / range)));
        }

        /// <summary>
        /// Disposes of the given algorithm if it's disposable
        /// </summary>
        /// <param name="toBeDisposedOf">What is to be disposed of</param>
        public static void DisposeAlgorithm(object toBeDisposedOf)
        {
            if (toBeDisposedOf == null)
            {
                return;
            }

            var maybeDisposable = toBeDisposedOf as IDisposable;
            if (maybeDisposable != null)
            {
                maybeDisposable.Dispose();
            }
        }
    }
}
