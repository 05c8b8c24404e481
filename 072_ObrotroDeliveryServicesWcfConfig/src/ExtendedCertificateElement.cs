/*
 * Describes where a certificate lives in the certificate store and looks it up on demand. The
 * store name, store location and thumbprint come from configuration attributes. Certificate runs
 * FindCertificate when nothing is cached yet. FindCertificate returns null for the placeholder
 * thumbprint; otherwise it calls Util.GetCertificate and turns a failed lookup into a
 * ConfigurationErrorsException. Set and Get copy the three values to and from the
 * ExtendedCertificate settings object.
 */
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;
using Obrotro.StoreFront.Model.WindowsServices.Common;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// An extended certificate ConfigurationElement adds a property named "Certificate" to the ConfigurationElement that does the lookup of the machine certificate
    /// 
    /// </summary>
    public class ExtendedCertificateElement : ConfigurationElement, Obrotro.StoreFrontConfiguration.Interfaces.IConfigManagement
    {
        #region Attribute and Element names

        /// <summary>
        /// StoreName property name
        /// </summary>
        private const string StoreNamePropertyName = "storeName";
        /// <summary>
        /// StoreLocation property name
        /// </summary>
        private const string StoreLocationPropertyName = "storeLocation";

        /// <summary>
        /// Thumbprint property name
        /// </summary>
        private const string ThumbprintPropertyName = "thumbprint";

        /// <summary>
        /// The default thumbprint - which is not a valid thumbprint - uses it deliberately
        /// </summary>
        private const string  DefaultThumbprint = "0";

        /// <summary>
        /// Matches base64-encoded strings.
        /// </summary>
        public const string ThumbprintRegEx = @"^[0-9a-zA-Z\+/=]+$";
        #endregion Attribute and Element names 

        /// <summary>
        /// thumbprint is a string - but must match the thumbprint regular expression.
        /// </summary>
        [ConfigurationProperty(ThumbprintPropertyName, IsRequired = true, DefaultValue = DefaultThumbprint)]
        [RegexStringValidator(ThumbprintRegEx)]
        public string Thumbprint
        {
            // The default "0" passes the regex validator, which allows one or more letters,
            // digits, +, / or =, so an element without a thumbprint still loads and means no
            // certificate.
            get { return this[ThumbprintPropertyName] as string; }

            set { this[ThumbprintPropertyName] = value; }
        }
        /// <summary>
        /// StoreName property
        /// </summary>
        [ConfigurationProperty(StoreNamePropertyName, DefaultValue = "My")]
        public string StoreName
        {
            // Defaults to the personal store, named My.
            get { return (string)this[StoreNamePropertyName]; }
            set { this[StoreNamePropertyName] = value; }
        }

        /// <summary>
        /// StoreLocation property
        /// </summary>
        [ConfigurationProperty(StoreLocationPropertyName, DefaultValue = "LocalMachine")]
        public StoreLocation StoreLocation
        {
            // The configuration system converts the string default LocalMachine to the
            // StoreLocation enum.
            get { return (StoreLocation)this[StoreLocationPropertyName]; }
            set { this[StoreLocationPropertyName] = value; }
        }

        /// <summary>
        /// Only a found certificate is cached; a null result is not stored, so FindCertificate runs
        /// again on each access while the thumbprint is the default.
        /// </summary>
        private X509Certificate2 certificate;
        public X509Certificate2 Certificate
        {
            get { return certificate ?? (certificate = FindCertificate()); }
        }

        private X509Certificate2 FindCertificate()
        {
            // The placeholder thumbprint means no certificate is configured, so no store lookup is
            // made.
            if (Thumbprint == DefaultThumbprint)
            {
                return null;
            }
            var result = Util.GetCertificate(StoreName, StoreLocation, Thumbprint);
            if (result == null)
            {
                // A thumbprint that was set but not found is a configuration error, and the
                // message names the store, the location and the thumbprint.
                throw new ConfigurationErrorsException(string.Format(Resources.FailedToFindServerAuthenticationCertificateFormat, StoreName, StoreLocation, Thumbprint));
            }
            return result;
        }

        /// <summary>
        /// Copies the three values only; a certificate already cached by Certificate is not looked
        /// up again.
        /// </summary>
        public void Set(Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            ExtendedCertificate extendedCertificateSettings = configurationObject as ExtendedCertificate;
            if (extendedCertificateSettings == null)
            {
                throw new NullReferenceException("ExtendedCertificate");
            }
            StoreLocation = extendedCertificateSettings.StoreLocation;
            StoreName = extendedCertificateSettings.StoreName;
            Thumbprint = extendedCertificateSettings.Thumbprint;
        }

        public Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject Get()
        {
            return new ExtendedCertificate { StoreLocation = StoreLocation, StoreName = StoreName, Thumbprint = Thumbprint };
        }
    }
}
