using System;
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.StoreFront.Model.WindowsServices.Common;
using AuthenticationMode = Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.AuthenticationMode;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// How a service endpoint authenticates its callers:
    /// &lt;authentication mode="certificate"&gt;&lt;serverCertificate thumbprint="" /&gt;&lt;thumbprints&gt;...&lt;/thumbprints&gt;&lt;/authentication&gt;
    /// </summary>
    public class AuthenticationElement : ConfigurationElement
    {
        public const string ModePropertyName = "mode";

        public const string ServerCertificatePropertyName = "serverCertificate";

        public const string ThumbprintsPropertyName = "thumbprints";

        /// <summary>
        /// Windows by default, as for client endpoints.
        /// </summary>
        [ConfigurationProperty(ModePropertyName, IsRequired = false, DefaultValue = AuthenticationMode.windows)]
        public AuthenticationMode Mode
        {
            get { return (AuthenticationMode)this[ModePropertyName]; }
            set { this[ModePropertyName] = value; }
        }

        [ConfigurationProperty(ServerCertificatePropertyName, IsRequired = false)]
        public ExtendedCertificateElement ServerCertificate
        {
            get { return (ExtendedCertificateElement)this[ServerCertificatePropertyName]; }
        }

        [ConfigurationProperty(ThumbprintsPropertyName, IsRequired = false)]
        public ThumbprintElementCollection Thumbprints
        {
            get { return (ThumbprintElementCollection)this[ThumbprintsPropertyName]; }
        }

        /// <summary>
        /// Looks the server certificate up in its store, which throws when a configured thumbprint
        /// is not there.
        /// </summary>
        public AuthenticationSettingsBase CreateAuthenticationSettings()
        {
            return new AuthenticationSettingsBase
            {
                Mode = Mode,
                ServerCertificate = ServerCertificate.Certificate,
                CertificateThumbprints = Thumbprints.Values()
            };
        }

        public void Set(Authentication authentication)
        {
            // Converted by name, as in ClientEndpointElement.
            Mode = (AuthenticationMode)Enum.Parse(typeof(AuthenticationMode), authentication.AuthenticationMode.ToString(), true);
            ServerCertificate.Set(authentication.ServerCertificate);
            Thumbprints.Set(authentication.Thumbprints);
        }

        public Authentication Get()
        {
            return new Authentication
            {
                AuthenticationMode = (Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode)Enum.Parse(typeof(Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode), Mode.ToString(), true),
                ServerCertificate = (ExtendedCertificate)ServerCertificate.Get(),
                Thumbprints = Thumbprints.Get()
            };
        }
    }
}
