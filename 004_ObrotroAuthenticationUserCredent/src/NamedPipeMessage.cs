using System;
using System.IO;

namespace Obrotro.Authentication.UserCredentialServices
{
    /// <summary>
    /// Base class for named pipe messages.
    /// </summary>
    public abstract class NamedPipeMessage
    {
        /// <summary>
        /// The type tag written first on the wire; Deserialize reads it to choose the subclass.
        /// </summary>
        public int MessageNumber { get; protected set; }

        /// <summary>
        /// Deserialize from a stream into an instance of the appropriate subclass. 
        /// </summary>
        /// <param name="serialize">The stream to read from.</param>
        /// <returns>The new message object read.</returns>
        public static NamedPipeMessage Deserialize(Stream serialize)
        {
            //
            // Read the message number to determine the message type.
            //
            int messageId = ReadInt(serialize);
            // Each case number must equal the MessageId that the matching class writes in
            // Serialize, or messages come back as the wrong type.
            switch (messageId)
            {
                case NopMessage.MessageId:
                    return new NopMessage(serialize);
                case RequestSmartcardHandleMessage.MessageId:
                    return new RequestSmartcardHandleMessage(serialize);
                case InitializeSmartcardSessionMessage.MessageId:
                    return new InitializeSmartcardSessionMessage(serialize);
                case GetSmartcardCertificateMessage.MessageId:
                    return new GetSmartcardCertificateMessage(serialize);
                case PerformSmartcardSignMessage.MessageId:
                    return new PerformSmartcardSignMessage(serialize);
                case 5:
                    return new PerformSmartcardDecryptMessage(serialize);
                default:
                    // Unknown message
                    throw new Exception("Unknown message " + messageId);
            }
        }

        /// <summary>
        /// Serialize this message to a stream.
        /// </summary>
        /// <param name="serialize">The stream to serialize to.</param>
        public abstract void Serialize(Stream serialize);

        /// <summary>
        /// Reads a big-endian 32-bit int, most significant byte first; for example bytes 00 00 01
        /// 02 give 258.
        /// </summary>
        protected static int ReadInt(Stream deserialize)
        {
            int retval = 0;
            for (int i = 0; i < sizeof(int); ++i)
            {
                int thisByte = deserialize.ReadByte();
                if (thisByte < 0)
                {
                    throw new Exception("Unexpected end of stream");
                }
                retval = ((retval << 8) | thisByte);
            }
            return retval;
        }
        protected static void WriteInt(Stream serialize, int value)
        {
            // Big-endian, to match ReadInt; negative values keep their sign bits through the round
            // trip.
            var intBytes = new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
            serialize.Write(intBytes, 0, intBytes.Length);
        }

        /// <summary>
        /// Strings are UTF-16 code units sent high byte first and ended by two zero bytes. An empty
        /// string is just the terminator, so null and empty both read back as empty.
        /// </summary>
        protected static string ReadString(Stream deserialize)
        {
            string retval = string.Empty;
            while (true)
            {
                int highByte = deserialize.ReadByte();
                int lowByte = deserialize.ReadByte();
                if (highByte < 0 || lowByte < 0)
                {
                    throw new Exception("Unexpected end of stream");
                }
                if (highByte == 0 && lowByte == 0)
                {
                    break;
                }
                // Concatenating one char at a time is quadratic in length, and the length has no
                // limit other than the stream ending.
                retval += (char)((highByte << 8) | lowByte);
            }
            return retval;
        }
        protected static void WriteString(Stream serialize, string value)
        {
            string text = value ?? string.Empty;
            for (int i = 0; i < text.Length; ++i)
            {
                char thisChar = text[i];
                var charBytes = new byte[] { (byte)(thisChar >> 8), (byte)(thisChar) };
                serialize.Write(charBytes, 0, charBytes.Length);
                // The check runs after the bytes are written, so a rejected string leaves a
                // partial message on the stream.
                if (charBytes[0] == 0 && charBytes[1] == 0)
                {
                    // just in case
                    throw new Exception("String contains embedded null");
                }
            }
            var nullBytes = new byte[] { 0, 0 };
            serialize.Write(nullBytes, 0, nullBytes.Length);
        }

        /// <summary>
        /// Arrays are a big-endian length followed by the raw bytes; a length of zero gives an
        /// empty array and a negative one throws.
        /// </summary>
        protected static byte[] ReadArray(Stream deserialize)
        {
            int count = ReadInt(deserialize);
            if (count < 0)
            {
                throw new Exception("Invalid array length " + count);
            }
            // Grow the result only as data actually arrives, rather than trusting the declared length up front.
            using (var value = new MemoryStream())
            {
                var buffer = new byte[4096];
                int remaining = count;
                while (remaining > 0)
                {
                    // Stream.Read may return fewer bytes than asked, so the loop keeps reading
                    // until the declared count has arrived.
                    int read = deserialize.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                    if (read <= 0)
                    {
                        throw new Exception("Unexpected end of stream");
                    }
                    value.Write(buffer, 0, read);
                    remaining -= read;
                }
                return value.ToArray();
            }
        }
        protected static void WriteArray(Stream serialize, byte[] value)
        {
            if (value == null)
            {
                // Null is written as a zero length, so it reads back as an empty array, not null.
                WriteInt(serialize, 0);
            }
            else
            {
                WriteInt(serialize, value.Length);
                serialize.Write(value, 0, value.Length);
            }
        }
    }

    public class NopMessage : NamedPipeMessage
    {
        public const int MessageId = 0;

        public NopMessage()
        {
            MessageNumber = MessageId;
        }
        /// <summary>
        /// The Nop message has no body beyond its id, so nothing more is read.
        /// </summary>
        public NopMessage(Stream deserialize)
        {
            MessageNumber = MessageId;
        }

        public override void Serialize(Stream serialize)
        {
            WriteInt(serialize, MessageNumber);
        }

        public override string ToString()
        {
            return "[NopMessage]";
        }
    }   // class NopMessage

    /// <summary>
    /// Message to request a handle for smartcard interaction with a UCS/FAS.
    /// </summary>
    /// <remarks>
    /// <para>This is an out-of-process message.  Before you marshal any object references, which is what
    /// the inter-process message means, ask yourself this; in the scenario where the smartcard is a virtual
    /// smartcard provided by UCS, where do you expect all the interactions with said smartcard to occur?
    /// Most/every smartcard interaction that interests people is likely to require the use of a private key.
    /// The private key is workspace control stuff.  On some architectures it's possible it has been marked
    /// as 'non-exportable' so calls from a Broker process to WSControl remain explicitly on the VDA.  Technically
    /// speaking you might be able to get away with that, but the security implications are potentially scary.  We
    /// have no right to marshal or proxy the private key, that's the only thing it really ever does, it needs to stay
    /// in the authenticated realm of the Workspace Control.</para>
    /// 
    /// <para>This message is designed to wrap up the act of establishing a smartcard handle for you.  It will supply you
    /// with an appropriate handle, for which user isolation is enforced.</para>
    /// <para>You have to supply in this message then:
    /// <list type="bullet">
    /// <item>The thumbprint of the X.509 certificate that we're going to be dealing with, SHA256 thumbprint, represented
    /// as a hex string.</item>
    /// <item>Your process ID</item>
    /// <item>Your process name (this one's not really needed remember, you already supplied us your process ID and we're 
    /// going to have to go and look it up.</item>
    /// <item>The FAS you think is responsible (account for failover if you're going to be using things like reminder strings
    /// that require things to stick around for a while, or just use it directly.</item>
    /// </list>
    /// </para>
    /// </remarks>
    public class RequestSmartcardHandleMessage : NamedPipeMessage
    {
        public const int MessageId = 1;

        /// <summary>
        /// The hex X.509 thumbprint of the certificate we're interested in.
        /// </summary>
        public string CertificateThumbprint { get; set; }
        /// <summary>
        /// The process ID of the process that wants a handle.  When user isolation is enforced only a client
        /// running as the same user will be able to use it.
        /// </summary>
        public int ProcessId { get; set; }
        /// <summary>
        /// Process name.
        /// </summary>
        public string ProcessName { get; set; }
        /// <summary>
        /// The UCS/FAS that responded to you when the virtual/proxied smartcard should actually be established.
        /// </summary>
        public string UcsAddress { get; set; }
        /// <summary>
        /// The return address, the thing you can use on the other side to get smartcard access.
        /// </summary>
        public string SmartcardHandle { get; set; }

        /// <summary>
        /// An error reason why the request may have failed.
        /// </summary>
        public ErrorCode Error { get; set; }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public RequestSmartcardHandleMessage()
        {
            MessageNumber = MessageId;
        }

        /// <summary>
        /// Construct an instance from the wire.
        /// </summary>
        /// <param name="deserialize">The stream from which to deserialize.</param>
        public RequestSmartcardHandleMessage(Stream deserialize)
        {
            MessageNumber = MessageId;
            CertificateThumbprint = ReadString(deserialize);
            ProcessId = ReadInt(deserialize);
            ProcessName = ReadString(deserialize);
            UcsAddress = ReadString(deserialize);
            SmartcardHandle = ReadString(deserialize);
            // The read order must match the write order in Serialize exactly; the format has no
            // field tags.
            Error = (ErrorCode)ReadInt(deserialize);
        }

        public override void Serialize(Stream serialize)
        {
            WriteInt(serialize, MessageNumber);
            WriteString(serialize, CertificateThumbprint);
            WriteInt(serialize, ProcessId);
            WriteString(serialize, ProcessName);
            WriteString(serialize, UcsAddress);
            WriteString(serialize, SmartcardHandle);
            WriteInt(serialize, (int)Error);
        }

        public override string ToString()
        {
            return "[" + "RequestSmartcardHandleMessage: " + "CertificateThumbprint: " + CertificateThumbprint + ", " +
                   "ProcessId: " + ProcessId + ", " +
                   "ProcessName: " + ProcessName + ", " +
                   "UcsAddress: " + UcsAddress + ", " +
                   "SmartcardHandle: " + SmartcardHandle + "]";
        }

        public enum ErrorCode
        {
            None = 0,
            Other = 1,
            UnknownFasServer = 2,
            AccessDenied = 3
        };
    }   // class RequestSmartcardHandleMessage

    /// <summary>
    /// A message to establish a session with the user credential service smartcard proxy process.
    /// </summary>
    /// <remarks>
    /// This establishes a number of things including:
    /// 1.  A mapping between your process and an X.509 certificate whose private key we will to use
    ///     for the purposes of smartcard private key operations.
    /// 2.  A security cookie, so that as long as it's kept secret we can uniquely associate any new
    ///     incoming connection on the secure realm with a particular caller.
    /// </remarks>
    public class InitializeSmartcardSessionMessage : NamedPipeMessage
    {
        public const int MessageId = 2;

        public string CertificateThumbprint { get; set; }
        public int ProcessId { get; set; }
        public string ProcessName { get; set; }
        public int ProcessSecret { get; set; }
        
        public string SmartcardHandle { get; set; }

        public InitializeSmartcardSessionMessage()
        {
            MessageNumber = MessageId;
        }
        /// <summary>
        /// SmartcardHandle is neither read nor written, so it is always null after a round trip.
        /// </summary>
        public InitializeSmartcardSessionMessage(Stream deserialize)
        {
            MessageNumber = MessageId;

            CertificateThumbprint = ReadString(deserialize);
            ProcessId = ReadInt(deserialize);
            ProcessName = ReadString(deserialize);
            ProcessSecret = ReadInt(deserialize);
        }

        public override void Serialize(Stream serialize)
        {
            WriteInt(serialize, MessageNumber);
            WriteString(serialize, CertificateThumbprint);
            WriteInt(serialize, ProcessId);
            WriteString(serialize, ProcessName);
            WriteInt(serialize, ProcessSecret);
        }

        public override string ToString()
        {
            return "[" + "InitializeSmartcardSessionMessage: " +
                   "CertificateThumbprint: " + CertificateThumbprint + ", " +
                   "ProcessId: " + ProcessId + ", " +
                   "ProcessName: " + ProcessName + ", " +
                   "ProcessSecret: " + ProcessSecret + "]";
        }
    }

    /// <summary>
    /// A message to see if we can get a cached X.509 certificate from the process back.
    /// </summary>
    public class GetSmartcardCertificateMessage : NamedPipeMessage
    {
        public const int MessageId = 3;

        public int ProcessSecret { get; set; }
        public byte[] Certificate { get; set; }

        public GetSmartcardCertificateMessage()
        {
            MessageNumber = MessageId;
        }

        public GetSmartcardCertificateMessage(Stream deserialize)
        {
            MessageNumber = MessageId;

            ProcessSecret = ReadInt(deserialize);
            Certificate = ReadArray(deserialize);
        }

        public override void Serialize(Stream serialize)
        {
            WriteInt(serialize, MessageNumber);
            WriteInt(serialize, ProcessSecret);
            WriteArray(serialize, Certificate);
        }

        public override string ToString()
        {
            // Byte arrays print as their type name here, not their contents.
            return "[" + "GetSmartcardCertificateMessage: " +
                   "ProcessSecret: " + ProcessSecret + ", " +
                   "Certificate: " + Certificate + "]";
        }
    }

    /// <summary>
    /// A message to have a hash signed with the smartcard's private key.
    /// </summary>
    public class PerformSmartcardSignMessage : NamedPipeMessage
    {
        public const int MessageId = 4;

        public int ProcessSecret { get; set; }
        public byte[] HashToSign { get; set; }
        public int HashType { get; set; }
        public byte[] SignedData { get; set; }

        public PerformSmartcardSignMessage()
        {
            MessageNumber = MessageId;
        }

        /// <summary>
        /// The signed data goes in both directions, so a request may carry an empty SignedData and
        /// a reply its result.
        /// </summary>
        public PerformSmartcardSignMessage(Stream deserialize)
        {
            MessageNumber = MessageId;

            ProcessSecret = ReadInt(deserialize);
            HashToSign = ReadArray(deserialize);
            HashType = ReadInt(deserialize);
            SignedData = ReadArray(deserialize);
        }

        public override void Serialize(Stream serialize)
        {
            WriteInt(serialize, MessageNumber);
            WriteInt(serialize, ProcessSecret);
            WriteArray(serialize, HashToSign);
            WriteInt(serialize, HashType);
            WriteArray(serialize, SignedData);
        }

        public override string ToString()
        {
            return "[" + "PerformSmartcardSignMessage: " +
                   "ProcessSecret: " + ProcessSecret + ", " +
                   "HashToSign: " + HashToSign + ", " +
                   "HashType: " + HashType + ", " +
                   "SignedData: " + SignedData + "]";
        }
    }
}
