/*
 * Builds identifiers from RandomNumberGenerator.GetRandomBytes, writing each byte as two uppercase
 * hex digits.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class CryptoServiceProviderRandomIdGenerator : IIdGenerator
    {
        public string GenerateId(int size)
        {
            // Asks for size/2 bytes because each byte becomes two characters, so an odd size comes
            // out one short: size 9 gives 4 bytes and 8 characters.
            return ToHexString(RandomNumberGenerator.GetRandomBytes(size/2,false));
        }

        [Localizable(false)]
        private static string ToHexString(IEnumerable<byte> randomBytes)
        {
            var stringBuilder = new StringBuilder();
            foreach(var value in randomBytes)
            {
                stringBuilder.Append(value.ToString("X2"));
            }

            return stringBuilder.ToString();
        }
    }
}
