/*
 * TraceItem holds one ETW event as two raw byte arrays: the fixed 88-byte head of a native
 * EVENT_RECORD, from the EVENT_HEADER through UserDataLength, and the separate user-data payload
 * the record points to. The internal constructor copies both out of a native record, the read-only
 * properties decode header fields at fixed offsets, and GetNativeStructPointer rebuilds an
 * unmanaged record that must be released with FreeNativeStructPointer. For JSON only the two
 * arrays travel, as uppercase hex strings under the names R and U, and the hex setters refill the
 * arrays on deserialization.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace Telemetry.Tracing
{
    public class TraceItem
    {
        [JsonConstructor]
        public TraceItem()
        {
        }

        internal TraceItem(IntPtr rawData)
        {
            // Copies the 88 bytes that come before the pointer fields of EVENT_RECORD;
            // ExtendedData sits at offset 88, UserData at 88 + IntPtr.Size (96 on 64-bit, 92 on
            // 32-bit) and UserContext after that.
            EventRecordContents = new byte[88];
            Marshal.Copy(rawData, EventRecordContents, 0, EventRecordContents.Length);
            // UserDataLength is decoded from the bytes just copied, so the head must be filled
            // before the payload size is known; a zero length leaves UserDataContents null.
            if (UserDataLength > 0)
            {
                UserDataContents = new byte[UserDataLength];
                // Dereferences the UserData pointer field and copies the payload; extended data
                // items and the user context are not kept.
                Marshal.Copy(Marshal.ReadIntPtr(rawData, 88 + IntPtr.Size), UserDataContents, 0, UserDataLength);
            }
        }

        public IntPtr GetNativeStructPointer()
        {
            // Room for the 88-byte head plus three pointer fields, e.g. 112 bytes on 64-bit and
            // 100 on 32-bit; zero-filling leaves ExtendedData, UserContext and, without a payload,
            // UserData as null pointers.
            int totalBytes = (88 + 3 * IntPtr.Size);
            IntPtr rawData = Marshal.AllocHGlobal(totalBytes);
            TraceEventNativeMethods.FillMemory(rawData, (uint)totalBytes, 0);

            Marshal.Copy(EventRecordContents, 0, rawData, 88);

            // Precondition: UserDataContents must hold at least UserDataLength bytes, the length
            // taken from the head, or Marshal.Copy throws.
            if (UserDataLength > 0)
            {
                IntPtr userDataPtr = Marshal.AllocHGlobal(UserDataLength);
                TraceEventNativeMethods.FillMemory(userDataPtr, UserDataLength, 0);

                Marshal.Copy(UserDataContents, 0, userDataPtr, UserDataLength);
                // The payload block belongs to the returned record; FreeNativeStructPointer finds
                // and releases it through this pointer field.
                Marshal.WriteIntPtr(rawData, 88 + IntPtr.Size, userDataPtr);
            }

            // The caller owns both blocks and must pass this pointer to FreeNativeStructPointer
            // exactly once.
            return rawData;
        }

        public void FreeNativeStructPointer(IntPtr rawData)
        {
            // Relies on the zero-filled pointer left by GetNativeStructPointer to tell whether a
            // payload block exists, so only pointers produced there may be passed in.
            IntPtr userDataPtr = Marshal.ReadIntPtr(rawData, 88 + IntPtr.Size);
            if (userDataPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(userDataPtr);
            }

            Marshal.FreeHGlobal(rawData);
        }

        #region _EVENT_RECORD Elements
        /// <summary>
        /// Size of event section of this structure
        /// </summary>
        [JsonIgnore]
        public UInt16 Size
        {
            get { return BitConverter.ToUInt16(EventRecordContents, 0); }
        }

        [JsonIgnore]
        public UInt16 HeaderType
        {
            get { return BitConverter.ToUInt16(EventRecordContents, 2); }
        }

        [JsonIgnore]
        public EventHeaderFlags Flags
        {
            get { return (EventHeaderFlags)BitConverter.ToUInt16(EventRecordContents, 4); }
        }

        [JsonIgnore]
        public EventPropertyFlags EventProperty
        {
            get { return (EventPropertyFlags)BitConverter.ToUInt16(EventRecordContents, 6); }
        }

        /// <summary>
        /// ThreadId that generated the ETW event
        /// </summary>
        [JsonIgnore]
        public Int32 ThreadId
        {
            get { return BitConverter.ToInt32(EventRecordContents, 8); }
        }

        /// <summary>
        /// ProcessId that generated the ETW event
        /// </summary>
        [JsonIgnore]
        public Int32 ProcessId
        {
            get { return BitConverter.ToInt32(EventRecordContents, 12); }
        }

        /// <summary>
        /// TimeStamp when ETW event was received. Represented in FILE_TIME/100ns since Jan 1 1601
        /// Use DateTime.FromFileTimeUtc to convert to a DateTime
        /// </summary>
        [JsonIgnore]
        public Int64 TimeStamp
        {
            get { return BitConverter.ToInt64(EventRecordContents, 16); }
        }

        [JsonIgnore]
        public Guid ProviderGuid
        {
            get { return GuidFromByteArray(EventRecordContents, 24); }
        }

        [JsonIgnore]
        public UInt16 MessageId
        {
            // The first two bytes of the event descriptor at offset 40; Version, Channel, Level,
            // Opcode, Task and Keyword follow it up to offset 55.
            get { return BitConverter.ToUInt16(EventRecordContents, 40); }
        }

        [JsonIgnore]
        public byte Version
        {
            get { return EventRecordContents[42]; }
        }

        [JsonIgnore]
        public byte Channel
        {
            get { return EventRecordContents[43]; }
        }

        /// <summary>
        /// Allows level:
        ///    0   -  LogAlways
        ///    1   -  Critical
        ///    2   -  Error
        ///    3   -  Warning
        ///    4   -  Informational
        ///    5+  -  Verbose
        /// </summary>
        [JsonIgnore]
        public byte Level
        {
            get { return EventRecordContents[44]; }
        }

        [JsonIgnore]
        public byte Opcode
        {
            get { return EventRecordContents[45]; }
        }

        [JsonIgnore]
        public UInt16 Task
        {
            get { return BitConverter.ToUInt16(EventRecordContents, 46); }
        }

        [JsonIgnore]
        public UInt64 Keyword
        {
            get { return BitConverter.ToUInt64(EventRecordContents, 48); }
        }

        [JsonIgnore]
        public Int32 KernelTime
        {
            // KernelTime and UserTime share offsets 56-63 with ProcessorTime, as in the native
            // union; which reading applies depends on the event's header flags.
            get { return BitConverter.ToInt32(EventRecordContents, 56); }
        }

        [JsonIgnore]
        public Int32 UserTime
        {
            get { return BitConverter.ToInt32(EventRecordContents, 60); }
        }

        [JsonIgnore]
        public UInt64 ProcessorTime
        {
            // The same eight bytes as KernelTime and UserTime read as one little-endian value,
            // e.g. KernelTime 1 and UserTime 2 give 0x0000000200000001.
            get { return BitConverter.ToUInt64(EventRecordContents, 56); }
        }

        [JsonIgnore]
        public Guid ActivityId
        {
            get { return GuidFromByteArray(EventRecordContents, 64); }
        }

        [JsonIgnore]
        public byte ProcessorNumber
        {
            get { return EventRecordContents[80]; }
        }

        [JsonIgnore]
        public byte Alignment
        {
            get { return EventRecordContents[81]; }
        }

        [JsonIgnore]
        public UInt16 ProcessorIndex
        {
            // Overlaps ProcessorNumber and Alignment at offsets 80-81, as in the native
            // buffer-context union; e.g. ProcessorNumber 3 with Alignment 0 reads as index 3.
            get { return BitConverter.ToUInt16(EventRecordContents, 80); }
        }

        [JsonIgnore]
        public UInt16 LoggerId
        {
            get { return BitConverter.ToUInt16(EventRecordContents, 82); }
        }

        [JsonIgnore]
        public UInt16 ExtendedDataCount
        {
            get { return BitConverter.ToUInt16(EventRecordContents, 84); }
        }

        [JsonIgnore]
        public UInt16 UserDataLength
        {
            // Drives both the constructor's payload copy and GetNativeStructPointer, so after
            // deserialization the value decoded from R must agree with the length of the array
            // decoded from U.
            get { return BitConverter.ToUInt16(EventRecordContents, 86); }
        }
        #endregion

        /// <summary>
        /// A formatted DateTime object of the TimeStamp field
        /// </summary>
        [JsonIgnore]
        public DateTime Time
        {
            get { return DateTime.FromFileTimeUtc(TimeStamp); }
        }

        // --------------Other Public Data Members --------------------

        /// <summary>
        /// Hex string version of the EventRecordContents byte array
        /// </summary>
        [XmlIgnore()]
        [JsonProperty("R")]
        public string EventRecordString
        {
            get
            {
                // Two uppercase hex digits per byte, so the 88-byte head becomes 176 characters.
                return BytesToHex(EventRecordContents);
            }

            set
            {
                // An odd-length string gets a leading zero in HexToBytes, and an empty string
                // yields an empty array rather than null.
                EventRecordContents = HexToBytes(value);
            }
        }

        /// <summary>
        /// Telemetry items are stored in this raw (unparsed) byte array format
        /// </summary>
        [JsonIgnore]
        public byte[] EventRecordContents { get; set; }

        /// <summary>
        /// Hex string version of the UserDataContents byte array
        /// </summary>
        [XmlIgnore()]
        [JsonProperty("U")]
        public string UserDataString
        {
            get
            {
                // A null payload writes U as an empty string, which reads back as an empty array
                // rather than null; UserDataLength still decides whether a payload is used.
                return BytesToHex(UserDataContents);
            }

            set
            {
                UserDataContents = HexToBytes(value);
            }
        }

        /// <summary>
        /// Payload data contents are stored here in their raw byte array.
        /// </summary>
        [JsonIgnore]
        public byte[] UserDataContents { get; set; }

        #region Private functions
        private Guid GuidFromByteArray(byte[] array, int startIndex)
        {
            // Builds the GUID from its in-memory layout: one 32-bit and two 16-bit fields in
            // machine byte order, then eight bytes taken as they are.
            return new Guid(
                BitConverter.ToInt32(array, startIndex),
                BitConverter.ToInt16(array, startIndex + 4),
                BitConverter.ToInt16(array, startIndex + 6),
                array[startIndex + 8],
                array[startIndex + 9],
                array[startIndex + 10],
                array[startIndex + 11],
                array[startIndex + 12],
                array[startIndex + 13],
                array[startIndex + 14],
                array[startIndex + 15]
                );
        }

        #region Byte Array Hex Conversion
        /// <summary>
        /// Turns a byte array into a hex string.
        /// </summary>
        /// <param name="bytes">Bytes to convert</param>
        /// <returns>String version of the bytes</returns>
        private string BytesToHex(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            // Each byte becomes its high nibble then its low nibble, e.g. 0x3C = 60 gives 60 / 16
            // = 3 -> '3' and 60 % 16 = 12 -> 'C'.
            char[] hex = new char[(int)bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                hex[i * 2] = GetHexChar(bytes[i] / 16);
                hex[(i * 2) + 1] = GetHexChar(bytes[i] % 16);
            }

            return new string(hex);
        }


        /// <summary>
        /// Converts a hex string into a byte array
        /// </summary>
        /// <param name="hex">Hex string to convert to bytes</param>
        /// <returns>The original bytes encoded in the hex string</returns>
        private byte[] HexToBytes(string hex)
        {
            // Odd length is padded on the left, e.g. "ABC" becomes "0ABC" and decodes to 0x0A,
            // 0xBC; the pad shifts every later byte.
            if ((hex.Length % 2) == 1)
            {
                hex = "0" + hex;
            }
            byte[] bytes = new byte[(hex.Length / 2)];
            for (int i = 0; i < bytes.Length; i++)
            {
                // High nibble times 16 plus low nibble, the inverse of BytesToHex, e.g. '3' and
                // 'C' give 3 * 16 + 12 = 60.
                bytes[i] = (byte)((GetByteForHexChar(hex[i * 2]) * 16) + GetByteForHexChar(hex[(i * 2) + 1]));
            }

            return bytes;
        }

        private byte GetByteForHexChar(char p)
        {
            // Accepts only digits and uppercase A-F, the characters BytesToHex produces; any other
            // character decodes as 0 and raises no error.
            switch (p)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'A': return 10;
                case 'B': return 11;
                case 'C': return 12;
                case 'D': return 13;
                case 'E': return 14;
                case 'F': return 15;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Turns a nibble (0 through F) into a hex character ('0' through 'F')
        /// </summary>
        /// <param name="i">Nibble to convert</param>
        /// <returns>Hex character</returns>
        private static char GetHexChar(int i)
        {
            // Expects 0-15; values from 10 up are offset from 'A', e.g. 12 gives 'A' + 2 = 'C'.
            if (i < 10)
            {
                return (char)(i + '0');
            }
            return (char)((i - 10) + 'A');
        }
        #endregion
        #endregion
    }
}
