/*
 * Settable binding record whose Protocol setter admits only the two web schemes; the other
 * properties are stored as given.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{
    public class WebSiteBindingBase : IWebSiteBinding
    {
        private string protocol;

        public string Protocol
        {
            get { return protocol; }
            set
            {
                // Ordinal, case-sensitive comparison: http and https pass, while HTTP, ftp or null
                // throw ArgumentOutOfRangeException and leave the previous value in place.
                if (!Uri.UriSchemeHttp.Equals(value) && !Uri.UriSchemeHttps.Equals(value))
                {
                    // set to other type
                    throw new ArgumentOutOfRangeException("value");
                }
                protocol = value;
            }
        }

        public string Host { get; set; }
        public WebSiteBindingHostnameSource HostSource { get; set; }
        public uint Port { get; set; }
        public string BaseUrl { get; set; }
        public string Information { get; set; }

        public X509Certificate2 Certificate { get; set; }
    }
}
