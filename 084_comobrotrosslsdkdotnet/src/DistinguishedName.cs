using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Reads the parts of an X.500 name that the checks and messages use.
    /// </summary>
    internal sealed class DistinguishedName
    {
        private static readonly byte[] commonNameOid = { 0x55, 0x04, 0x03 }; // 2.5.4.3

        private readonly X500DistinguishedName name;

        public DistinguishedName(X500DistinguishedName name)
        {
            this.name = name;
        }

        /// <summary>The name as text, most specific part first.</summary>
        public string PrintableName
        {
            get { return name.Name; }
        }

        /// <summary>The most specific common name (the last one encoded), or null when there is none.</summary>
        public string CommonName
        {
            get
            {
                string commonName = null;
                DERInfo sequence = new DERIterator(name.RawData).iterate();
                if (sequence == null)
                {
                    return null;
                }
                DERIterator rdns = new DERIterator(sequence.Contents);
                for (DERInfo rdn = rdns.iterate(); rdn != null; rdn = rdns.iterate())
                {
                    DERIterator attributes = new DERIterator(rdn.Contents);
                    for (DERInfo attribute = attributes.iterate(); attribute != null; attribute = attributes.iterate())
                    {
                        DERIterator pair = new DERIterator(attribute.Contents);
                        DERInfo type = pair.iterate();
                        DERInfo value = pair.iterate();
                        if (type != null && value != null && type.Tag == DERInfo.Tags.Oid && type.Contents.SequenceEqual(commonNameOid))
                        {
                            // BMPString is UTF-16; the other string types are read as UTF-8
                            commonName = value.RawTag == 0x1E ? Encoding.BigEndianUnicode.GetString(value.Contents) : Encoding.UTF8.GetString(value.Contents);
                        }
                    }
                }
                return commonName;
            }
        }
    }
}
