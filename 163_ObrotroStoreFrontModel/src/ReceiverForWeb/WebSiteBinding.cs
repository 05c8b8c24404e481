/*
 * Describes one site binding: protocol, host and its source, port, base URL, extra information and
 * an optional certificate. Clone copies it.
 */
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class WebSiteBinding : IConfigObject
    {
        public string Protocol { get; set; }

        public string Host { get; set; }

        public string HostSource { get; set; }

        /// <summary>
        /// The port is unsigned, so a negative value cannot be stored.
        /// </summary>
        public uint Port { get; set; }

        public string BaseUrl { get; set; }

        public string Information { get; set; }

        public X509Certificate2 Certificate { get; set; }

        public WebSiteBinding Clone()
        {
            // The certificate is copied with the X509Certificate2 copy constructor, so the clone
            // holds its own certificate object. A null certificate stays null.
            var clone = new WebSiteBinding
                            {
                                Protocol = Protocol,
                                Host = Host,
                                HostSource = HostSource,
                                Port = Port,
                                BaseUrl = BaseUrl,
                                Information = Information,
                                Certificate = Certificate != null ? new X509Certificate2(Certificate) : null
                            };

            return clone; 
        }
    }

}
