/*
 * Describes an SP 800-56A concatenation key derivation for DiffieHellmanCNG.AgreeSecret, which
 * passes its function name and Buffer to BCryptDeriveKey in place of the default SHA256 hash. The
 * constructor checks and stores the party strings, and calls GenerateBuffer last, after every
 * field is set. GetBufferDescriptions turns the strings into typed entries: the three required
 * ones come first, and the two supplementary ones are added only when they are non-empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.DiffieHellman
{
    public class SP80056AKeyDerivationDescription : KeyDerivationDescription
    {
        /// <summary>
        /// Callers may pass this as algorithmID; the constructor does not substitute it for null.
        /// </summary>
        public const string DefaultAlgorithmId = "id-aes256-CBC";

        private readonly string AlgorithmID;
        private readonly string PartyUInfo;
        private readonly string PartyVInfo;
        private readonly string SuppPubInfo;
        private readonly string SuppPrivInfo;

        public SP80056AKeyDerivationDescription(string algorithmID, string partyUInfo, string partyVInfo, string suppPubInfo = null, string suppPrivInfo = null)
            : base("SP800_56A_CONCAT")
        {
            // Null is rejected for the three required strings, but an empty string passes and
            // still yields an entry, encoded by BCryptKeyDerivation.GetBytesFromString.
            if (algorithmID == null) { throw new System.ArgumentNullException(nameof(algorithmID)); }
            if (partyUInfo == null) { throw new System.ArgumentNullException(nameof(partyUInfo)); }
            if (partyVInfo == null) { throw new System.ArgumentNullException(nameof(partyVInfo)); }

            this.AlgorithmID = algorithmID;
            this.PartyUInfo = partyUInfo;
            this.PartyVInfo = partyVInfo;
            // The supplementary strings may be null or empty; in either case they are left out of
            // the buffer.
            this.SuppPubInfo = suppPubInfo;
            this.SuppPrivInfo = suppPrivInfo;
            GenerateBuffer();
        }


        protected override BufferDesc[] GetBufferDescriptions()
        {
            // Capacity 3 matches the required entries; the list grows when supplementary ones are
            // added, up to five.
            var buffer = new List<BufferDesc>(3)
            {
                new BufferDesc
                {
                    BufferType = KeyExchangeAPI.BCryptBufferType.KDF_ALGORITHMID,
                    Data = BCryptKeyDerivation.GetBytesFromString(this.AlgorithmID)
                },
                new BufferDesc
                {
                    BufferType = KeyExchangeAPI.BCryptBufferType.KDF_PARTYUINFO,
                    Data = BCryptKeyDerivation.GetBytesFromString(this.PartyUInfo)
                },
                new BufferDesc
                {
                    BufferType = KeyExchangeAPI.BCryptBufferType.KDF_PARTYVINFO,
                    Data = BCryptKeyDerivation.GetBytesFromString(this.PartyVInfo)
                }
            };

            if (!string.IsNullOrEmpty(this.SuppPubInfo))
            {
                buffer.Add(new BufferDesc
                {
                    BufferType = KeyExchangeAPI.BCryptBufferType.KDF_SUPPPUBINFO,
                    Data = BCryptKeyDerivation.GetBytesFromString(this.SuppPubInfo)
                });
            }
            if (!string.IsNullOrEmpty(this.SuppPrivInfo))
            {
                buffer.Add(new BufferDesc
                {
                    BufferType = KeyExchangeAPI.BCryptBufferType.KDF_SUPPPRIVINFO,
                    Data = BCryptKeyDerivation.GetBytesFromString(this.SuppPrivInfo)
                });
            }
            return buffer.ToArray();
        }
    }
}
