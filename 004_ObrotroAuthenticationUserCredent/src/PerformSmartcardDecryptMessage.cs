using System.IO;

namespace Obrotro.Authentication.UserCredentialServices
{
    /// <summary>
    /// A message to have data decrypted with the smartcard's private key.
    /// </summary>
    public class PerformSmartcardDecryptMessage : NamedPipeMessage
    {
        public const int MessageId = 5;

        public int ProcessSecret { get; set; }
        public byte[] DataToDecrypt { get; set; }
        public byte[] DecryptedData { get; set; }

        public PerformSmartcardDecryptMessage()
        {
            MessageNumber = MessageId;
        }

        /// <summary>
        /// Like the sign message, the result goes in both directions: a request carries an empty
        /// DecryptedData and a reply its result.
        /// </summary>
        public PerformSmartcardDecryptMessage(Stream deserialize)
        {
            MessageNumber = MessageId;

            ProcessSecret = ReadInt(deserialize);
            DataToDecrypt = ReadArray(deserialize);
            DecryptedData = ReadArray(deserialize);
        }

        public override void Serialize(Stream serialize)
        {
            WriteInt(serialize, MessageNumber);
            WriteInt(serialize, ProcessSecret);
            WriteArray(serialize, DataToDecrypt);
            WriteArray(serialize, DecryptedData);
        }

        public override string ToString()
        {
            return "[" + "PerformSmartcardDecryptMessage: " +
                   "ProcessSecret: " + ProcessSecret + ", " +
                   "DataToDecrypt: " + DataToDecrypt + ", " +
                   "DecryptedData: " + DecryptedData + "]";
        }
    }
}
