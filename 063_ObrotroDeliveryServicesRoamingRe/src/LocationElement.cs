namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// A configured <see cref="System.Uri"/> path, indicating a Store path possibly on another machine. 
    /// <remarks>
    ///     Only http and https schemes are acceptable for this URI, 
    /// </remarks>
    /// </summary>
    public class LocationElement : ConfigurationElement
    {
        private const string PathAttributeName = "path";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        /// <summary>
        /// A <see cref="System.Uri"/>.
        /// </summary>
        [ConfigurationProperty(PathAttributeName, IsKey = true, IsRequired = true, DefaultValue = "http://localhost")]
        [UriValidator(new [] {UriSchemeHttp,UriSchemeHttps}, AllowQuery = false, AllowFragment = false)]
        public string Path
        {
            get { return (string)base[PathAttributeName]; }
            set { base[PathAttributeName] = value; }
        }
    }
}
