// The suite's own FAS client helpers: logon evidence as bytes, so that it can be encrypted and kept
// in the credential wallet (part 228's HasFasEvidenceClaim) and read back.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public partial class LogonEvidence
    {
        /// <summary>
        /// The evidence count, then each key (UTF-8) with its value's length (-1 for null) and bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    writer.Write(Count);
                    foreach (var item in this)
                    {
                        writer.Write(item.Key ?? string.Empty);
                        writer.Write(item.Value == null ? -1 : item.Value.Length);
                        if (item.Value != null)
                            writer.Write(item.Value);
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The evidence written by <see cref="ToBytes" />.
        /// </summary>
        public static LogonEvidence CreateFromBytes(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                var evidence = new LogonEvidence();
                for (int count = reader.ReadInt32(); count > 0; count--)
                {
                    string key = reader.ReadString();
                    int length = reader.ReadInt32();
                    evidence.Add(new KeyValuePair<string, byte[]>(key, length < 0 ? null : reader.ReadBytes(length)));
                }
                return evidence;
            }
        }
    }
}
