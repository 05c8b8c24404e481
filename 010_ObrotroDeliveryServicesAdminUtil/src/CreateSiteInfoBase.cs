using System;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// CreateSiteInfoBase - Base class for inheritence
    /// </summary>
    public abstract class CreateSiteInfoBase
    {
        /// <summary>
        /// Constructor that populates the default host details based upon the base url and matching IISSite 
        /// </summary>
        /// <param name="hostBaseUrl">Host base URL string value</param>
        /// <param name="iisSite">IISSite model</param>
        protected CreateSiteInfoBase(string hostBaseUrl, IISSite iisSite)
        {
            // This virtual call runs before a derived constructor body, so an override sees fields
            // set in that constructor still unset.
            PopulateDefaultHostDetails(hostBaseUrl, iisSite);
        }

        /// <summary>
        /// Helper method to populate some of the host details that are used by each site
        /// </summary>
        /// <param name="hostBaseUrl">Host base URL string value</param>
        /// <param name="iisSite">IISSite model</param>
        protected virtual void PopulateDefaultHostDetails(string hostBaseUrl, IISSite iisSite)
        {
            if (iisSite == null)
            {
                throw new ArgumentNullException("iisSite");         
            }
            if (string.IsNullOrEmpty(hostBaseUrl))
            {
                // An empty URL raises ArgumentOutOfRangeException, not ArgumentNullException; a
                // relative or malformed one throws UriFormatException on the next line.
                throw new ArgumentOutOfRangeException("hostBaseUrl");
            }
            var uri = new Uri(hostBaseUrl);
            UseHttps = uri.Scheme == Uri.UriSchemeHttps;
        }

        /// <summary>
        /// Bool true/false for UseHttps
        /// </summary>
        public bool UseHttps { get; protected set; }

        /// <summary>
        /// Certificate used to populate the IIS Cert section and also the ServiceToken certificate section
        /// </summary>
        public ICertificate TokenCertificate { get; protected set; }

        /// <summary>
        /// IISSite summary model property
        /// </summary>
        public IISSiteDetails IISSiteDetails { get; set; }
    }
}
