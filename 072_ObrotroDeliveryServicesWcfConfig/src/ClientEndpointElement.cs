/*
 * Maps a client endpoint section of the configuration file onto typed properties and converts it
 * in both directions. Each property reads and writes the base element's value store under its
 * attribute name, using the defaults and validators declared in its attributes. ClientEndpoint
 * builds a ClientEndpointBase from those values on first access and caches it. Set and Get copy
 * every value to and from the model's ClientEndpoint settings object, translating the
 * authentication mode enum by name. Building the endpoint reads the nested certificate element's
 * Certificate property, so it can trigger a certificate store lookup.
 */
using System;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Validators;
using Obrotro.StoreFront.Model.WindowsServices.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using AuthenticationMode = Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.AuthenticationMode;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Base class for client endpoint configuration element
    /// </summary>
    public class ClientEndpointElement : ConfigurationElement, IConfigManagement
    {
        #region Attribute and Element names

        /// <summary>
        /// Uri property name
        /// </summary>
        public const string UriPropertyName = "uri";

        /// <summary>
        /// Ws security enabled property name
        /// </summary>
        public const string WsSecurityEnabledPropertyName = "wsSecurity";

        /// <summary>
        /// Authentication mode property name
        /// </summary>
        public const string AuthenticationModePropertyName = "authenticationMode";

        /// <summary>
        /// Client certificate property name
        /// </summary>
        public const string ClientCertificatePropertyName = "clientCertificate";

        /// <summary>
        /// port sharing enabled property name
        /// </summary>
        public const string PortSharingEnabledPropertyName = "portSharingEnabled";

        /// <summary>
        /// Transfer mode property name
        /// </summary>
        public const string TransferModePropertyName = "transferMode";

        /// <summary>
        /// CloseTimeout property name
        /// </summary>
        public const string CloseTimeoutPropertyName = "clientCloseTimeout";

        /// <summary>
        /// OpenTimeout property name
        /// </summary>
        public const string OpenTimeoutPropertyName = "clientOpenTimeout";

        /// <summary>
        /// SendTimeout property name
        /// </summary>
        public const string SendTimeoutPropertyName = "clientSendTimeout";


        #endregion

        #region Attributes

        /// <summary>
        /// ClientEndpoint fills this cache and nothing resets it, so changes made through the
        /// setters or Set after the first access are not reflected there.
        /// </summary>
        private IClientEndpoint clientEndpoint;
        /// <summary>
        /// This attribute is required and is checked by the service URI validator when the element
        /// is loaded.
        /// </summary>
        [ConfigurationProperty(UriPropertyName, IsRequired = true, DefaultValue = "http://localhost/Obrotro/")]
        [ServiceUriValidator]
        public virtual Uri Uri
        {
            get { return (Uri)this[UriPropertyName]; }
            set { this[UriPropertyName] = value; }
        }

        [ConfigurationProperty(WsSecurityEnabledPropertyName, IsRequired = false, DefaultValue = false)]
        public virtual bool WsSecurityEnabled
        {
            get { return (bool)this[WsSecurityEnabledPropertyName]; }
            set { this[WsSecurityEnabledPropertyName] = value; }
        }

        /// <summary>
        /// Defaults to windows when the attribute is absent.
        /// </summary>
        [ConfigurationProperty(AuthenticationModePropertyName, IsRequired = false, DefaultValue = AuthenticationMode.windows)]
        public virtual AuthenticationMode Mode
        {
            get { return (AuthenticationMode)this[AuthenticationModePropertyName]; }
            set { this[AuthenticationModePropertyName] = value; }
        }

        [ConfigurationProperty(ClientCertificatePropertyName, IsRequired = false)]
        public virtual ExtendedCertificateElement CertificateElement
        {
            get { return (ExtendedCertificateElement)this[ClientCertificatePropertyName]; }
            set { this[ClientCertificatePropertyName] = value; }
        }

        /// <summary>
        /// The timeout defaults use the d.hh:mm:ss form: one minute for open, ten seconds for close
        /// and one minute for send. The validator rejects zero and negative values.
        /// </summary>
        [ConfigurationProperty(OpenTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:01:00")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan OpenTimeout
        {
            get { return (TimeSpan)this[OpenTimeoutPropertyName]; }
            set { this[OpenTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(CloseTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:00:10")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan CloseTimeout
        {
            get { return (TimeSpan)this[CloseTimeoutPropertyName]; }
            set { this[CloseTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(SendTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:01:00")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan SendTimeout
        {
            get { return (TimeSpan)this[SendTimeoutPropertyName]; }
            set { this[SendTimeoutPropertyName] = value; }
        }

        /// <summary>
        /// Null by default, which means no transfer mode is configured.
        /// </summary>
        [ConfigurationProperty(TransferModePropertyName, IsRequired = false, DefaultValue = null)]
        public virtual TransferMode? TransferMode
        {
            get { return (TransferMode?)this[TransferModePropertyName]; }
            set { this[TransferModePropertyName] = value; }
        }

        /// <summary>
        /// Defaults to true, so port sharing is on unless the attribute turns it off.
        /// </summary>
        [ConfigurationProperty(PortSharingEnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public virtual bool PortSharingEnabled
		{
			get { return (bool)this[PortSharingEnabledPropertyName]; }
			set { this[PortSharingEnabledPropertyName] = value; }
		}

        #endregion

        /// <summary>
        /// Builds the endpoint only on first access and returns the same instance afterwards.
        /// </summary>
        public IClientEndpoint ClientEndpoint
        {
            get
            {
                if (clientEndpoint == null)
                {
                    clientEndpoint = CreateClientEndpoint();
                }
                return clientEndpoint;
            }
        }

        /// <summary>
        /// Create a client endpoint object with the data in this element
        /// </summary>
        public ClientEndpointBase CreateClientEndpoint()
        {
            // Reading CertificateElement.Certificate triggers the store lookup. It returns null
            // for the default thumbprint and throws ConfigurationErrorsException when a configured
            // thumbprint is not found.
            return new ClientEndpointBase
            {
                Uri = Uri,
                AuthenticationMode = Mode,
                ClientCertificate = CertificateElement.Certificate,
                OpenTimeout = OpenTimeout,
                CloseTimeout = CloseTimeout,
                SendTimeout = SendTimeout,
                WsSecurityEnabled = WsSecurityEnabled,
                TransferMode = TransferMode,
                PortSharingEnabled = PortSharingEnabled
            };
        }

        /// <summary>
        /// Accepts only a ClientEndpoint settings object; null throws ArgumentNullException, and an
        /// object of any other type also throws.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var clientEndpointSettings = configurationObject as ClientEndpoint;
            if (clientEndpointSettings == null)
            {
                throw new NullReferenceException("ClientEndpoint");
            }
            Uri = clientEndpointSettings.Uri;
            // The two AuthenticationMode enums are matched by name, ignoring case, so a model
            // value with no member of the same name here makes Enum.Parse throw.
            Mode = (AuthenticationMode)Enum.Parse(typeof(AuthenticationMode), clientEndpointSettings.AuthenticationMode.ToString(), true);
            // The nested certificate element copies its own three values; any certificate it has
            // already cached is kept.
            CertificateElement.Set(clientEndpointSettings.ClientCertificate);
            OpenTimeout = clientEndpointSettings.OpenTimeOut;
            CloseTimeout = clientEndpointSettings.CloseTimeOut;
            SendTimeout = clientEndpointSettings.SendTimeOut;
            WsSecurityEnabled = clientEndpointSettings.WsSecurityEnabled;
            TransferMode = clientEndpointSettings.TransferMode;
            PortSharingEnabled = clientEndpointSettings.PortSharingEnabled;
        }

        public IConfigObject Get()
        {
            ClientEndpoint clientEndpointSettings = new ClientEndpoint();
            clientEndpointSettings.Uri = Uri;
            // Reverse of Set, translating the mode back to the model enum by name in the same
            // case-insensitive way.
            clientEndpointSettings.AuthenticationMode = (Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode)Enum.Parse(typeof(Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode), Mode.ToString(), true);
            clientEndpointSettings.ClientCertificate = (ExtendedCertificate)CertificateElement.Get();
            clientEndpointSettings.OpenTimeOut = OpenTimeout;
            clientEndpointSettings.CloseTimeOut = CloseTimeout;
            clientEndpointSettings.SendTimeOut = SendTimeout;
            clientEndpointSettings.WsSecurityEnabled = WsSecurityEnabled;
            clientEndpointSettings.TransferMode = TransferMode;
            clientEndpointSettings.PortSharingEnabled = PortSharingEnabled;
            return clientEndpointSettings;
        }
    }
}
