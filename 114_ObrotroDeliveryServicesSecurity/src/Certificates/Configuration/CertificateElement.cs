namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Defines a certificate mapping element.
    /// </summary>
    public class CertificateElement : ConfigurationElement
    {
        /// <summary>
        /// These are the attribute names used in the configuration file.
        /// </summary>
        private const string IdPropertyName = "id";
        private const string ThumbprintPropertyName = "thumb";

        /// <summary>
        /// Regular expression for thumbprints.
        /// </summary>
        public const string ThumbprintRegEx = @"^[0-9a-zA-Z\+/=]+$";

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        [ConfigurationProperty(IdPropertyName, DefaultValue="_", IsRequired = true, IsKey = true)]
        [PathNameProperty]
        public string Id
        {
            get { return this[IdPropertyName] as string; }

            set { this[IdPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the Thumbprint.
        /// </summary>
        [ConfigurationProperty(ThumbprintPropertyName, IsRequired = true, DefaultValue = "0")]
        [RegexStringValidator(ThumbprintRegEx)]
        public string Thumbprint
        {
            get { return this[ThumbprintPropertyName] as string; }

            set { this[ThumbprintPropertyName] = value; }
        }
    }
}
