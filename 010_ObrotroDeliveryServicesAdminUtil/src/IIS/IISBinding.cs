using System;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    /// <summary>
    /// One binding of a site; the members are virtual so they can be overridden.
    /// </summary>
    public class IISBinding
    {
        /// <summary>
        /// The http protocol for this specific site binding. Could be HTTP or HTTPS.
        /// </summary>
        public virtual Protocol Protocol { get; set; }
        /// <summary>
        /// The port on which the site binding is applicable.
        /// </summary>
        public virtual int Port { get; set; }
        /// <summary>
        /// This is the host or hostname in the bindings. It could or could not be applicable
        /// depending on what the URL and IISSite.Bindings are.
        /// </summary>
        public virtual string Host { get; set; }
        /// <summary>
        /// This is the base url that is generated depending of the protocol http or https and
        /// the port. 80 and 443 are standard ports that are abstracted away from the base url.
        /// </summary>
        public virtual Uri BaseUrl { get; set; }
        /// <summary>
        /// This is the certificate for this specific binding if it is a HTTPS bindings. 
        /// </summary>
        public virtual ICertificate Certificate { get; set; }
    }
}
