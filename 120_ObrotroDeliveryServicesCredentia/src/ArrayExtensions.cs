/*
 * Copies a byte array so its holder can keep or clear its own buffer apart from the caller's.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    using System;

    public static class ArrayExtensions
    {
        public static byte[] CloneArrary(this byte[] toClone)
        {
            // A null input throws here when Length is read, so callers must check for null first.
            var arryCopy = new byte[toClone.Length];
            Array.Copy(toClone, arryCopy, toClone.Length);
            return arryCopy;
        }
    }
}
