namespace Obrotro.DeliveryServices.DataStore.BL
{
    using System;
    using Obrotro.DeliveryServices.DataStore.Helpers;
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Contains common helper functions use across the project.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// DataStore tracer
        /// </summary>
        private static readonly Tracer Tracer = DataStoreTracer.Tracer;

        /// <summary>
        /// Converts from BASE64 to byte array.
        /// </summary>
        /// <param name="base64String">The base64 string.</param>
        /// <returns>Byte array if valid, else empty array</returns>
        public static byte[] FromBase64(this string base64String)
        {
            try
            {
                // Null and empty input skip conversion and fall through to the empty array without
                // logging.
                if (!string.IsNullOrEmpty(base64String))
                {
                    return Convert.FromBase64String(base64String);
                }
            }
            catch (FormatException)
            {
                Tracer.WriteError("Invalid base64 string supplied: '{0}'", base64String);
            }

            // A new array is returned on each call, so callers may modify it freely.
            return new byte[0];
        }

        /// <summary>
        /// Converts from byte array to its string representation.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>Empty string if bytes parameter is null, else the string representation</returns>
        public static string ToBase64(this byte[] bytes)
        {
            if (bytes != null)
            {
                return Convert.ToBase64String(bytes);
            }

            // Null becomes the empty string, which never matches a key built from a real hash.
            return string.Empty;
        }

        /// <summary>
        /// Returns if two byte arrays are identical.
        /// </summary>
        /// <param name="v1">one byte array.</param>
        /// <param name="v2">Another byte array.</param>
        /// <returns>True if they two byte array are identical, else false.</returns>
        public static bool ByteArraysAreEqual(byte[] v1, byte[] v2)
        {
            // Two nulls are reported as unequal, and two empty arrays as equal.
            if (v1 == null || v2 == null || v1.Length != v2.Length)
            {
                return false;
            }
            else
            {
                int length = v1.Length;
                // This repeats the length check above and can never be true here.
                if (v2.Length != length)
                {
                    return false;
                }
                else
                {
                    // The loop returns at the first differing byte, so its running time depends on
                    // where the arrays first differ.
                    for (int i = 0; i < length; i++)
                    {
                        if (v1[i] != v2[i])
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
        }
    }
}
