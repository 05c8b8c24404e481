/*
 * Serializable description of one stored key and whether it was deleted.
 */
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract
{
    [DataContract()]
    public class KeyInfo
    {
        [DataMember()]
        public byte[] Key { get; set; }

        [DataMember()]
        public bool Deleted { get; set; }
    }
}
