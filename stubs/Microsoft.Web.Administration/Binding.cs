// Stand-in for Microsoft.Web.Administration's Binding and BindingCollection (IIS): a <binding>
// element of a site in applicationHost.config. Its certificateHash (hex) and certificateStoreName
// attributes stand for the certificate that IIS keeps bound to an https port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public partial class Binding
    {
        internal Binding(XElement element)
        {
            Protocol = (string)element.Attribute("protocol");
            BindingInformation = (string)element.Attribute("bindingInformation");
            CertificateStoreName = (string)element.Attribute("certificateStoreName") ?? "MY";

            var hash = (string)element.Attribute("certificateHash");
            if (!string.IsNullOrEmpty(hash))
            {
                CertificateHash = new byte[hash.Length / 2];
                for (int i = 0; i < CertificateHash.Length; i++)
                {
                    CertificateHash[i] = Convert.ToByte(hash.Substring(i * 2, 2), 16);
                }
            }

            // bindingInformation is "address:port:host", where "*" stands for any address.
            var parts = (BindingInformation ?? string.Empty).Split(':');
            int port;
            if (parts.Length == 3 && int.TryParse(parts[1], out port))
            {
                EndPoint = new IPEndPoint(parts[0] == "*" || parts[0] == string.Empty ? IPAddress.Any : IPAddress.Parse(parts[0].Trim('[', ']')), port);
            }
        }

        public string Protocol { get; }

        public string BindingInformation { get; }

        public IPEndPoint EndPoint { get; }

        public byte[] CertificateHash { get; }

        public string CertificateStoreName { get; }
    }

    public partial class BindingCollection : List<Binding>
    {
        internal BindingCollection(IEnumerable<Binding> bindings) : base(bindings)
        {
        }
    }
}
