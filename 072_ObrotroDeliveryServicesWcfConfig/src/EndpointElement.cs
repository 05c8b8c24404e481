using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Validators;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Service endpoint configuration element:
    /// &lt;endpoint uri="" transferMode="" openTimeout="" maxConcurrentCalls=""&gt;
    /// &lt;authentication .../&gt;&lt;authorization&gt;&lt;add name="" .../&gt;&lt;/authorization&gt;&lt;/endpoint&gt;
    /// </summary>
    public class EndpointElement : ConfigurationElement, IConfigManagement
    {
        #region Attribute and Element names

        public const string UriPropertyName = "uri";

        public const string WsSecurityEnabledPropertyName = "wsSecurity";

        public const string TransferModePropertyName = "transferMode";

        public const string PortSharingEnabledPropertyName = "portSharingEnabled";

        public const string OpenTimeoutPropertyName = "openTimeout";

        public const string CloseTimeoutPropertyName = "closeTimeout";

        public const string MaxConcurrentCallsPropertyName = "maxConcurrentCalls";

        public const string MaxConcurrentInstancesPropertyName = "maxConcurrentInstances";

        public const string MaxConcurrentSessionsPropertyName = "maxConcurrentSessions";

        public const string AuthenticationPropertyName = "authentication";

        public const string AuthorizationPropertyName = "authorization";

        #endregion

        #region Attributes

        /// <summary>
        /// Cached by the Endpoint property, as ClientEndpointElement caches its endpoint.
        /// </summary>
        private IEndpoint endpoint;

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

        [ConfigurationProperty(TransferModePropertyName, IsRequired = false, DefaultValue = null)]
        public virtual TransferMode? TransferMode
        {
            get { return (TransferMode?)this[TransferModePropertyName]; }
            set { this[TransferModePropertyName] = value; }
        }

        [ConfigurationProperty(PortSharingEnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public virtual bool PortSharingEnabled
        {
            get { return (bool)this[PortSharingEnabledPropertyName]; }
            set { this[PortSharingEnabledPropertyName] = value; }
        }

        /// <summary>
        /// TimeSpan format d.hh:mm:ss, as in ClientEndpointElement.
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

        /// <summary>
        /// The three limits below 1 mean unset; see ThrottlingSettings.BuildThrottlingSettings.
        /// </summary>
        [ConfigurationProperty(MaxConcurrentCallsPropertyName, IsRequired = false, DefaultValue = 0)]
        public virtual int MaxConcurrentCalls
        {
            get { return (int)this[MaxConcurrentCallsPropertyName]; }
            set { this[MaxConcurrentCallsPropertyName] = value; }
        }

        [ConfigurationProperty(MaxConcurrentInstancesPropertyName, IsRequired = false, DefaultValue = 0)]
        public virtual int MaxConcurrentInstances
        {
            get { return (int)this[MaxConcurrentInstancesPropertyName]; }
            set { this[MaxConcurrentInstancesPropertyName] = value; }
        }

        [ConfigurationProperty(MaxConcurrentSessionsPropertyName, IsRequired = false, DefaultValue = 0)]
        public virtual int MaxConcurrentSessions
        {
            get { return (int)this[MaxConcurrentSessionsPropertyName]; }
            set { this[MaxConcurrentSessionsPropertyName] = value; }
        }

        [ConfigurationProperty(AuthenticationPropertyName, IsRequired = false)]
        public virtual AuthenticationElement Authentication
        {
            get { return (AuthenticationElement)this[AuthenticationPropertyName]; }
        }

        [ConfigurationProperty(AuthorizationPropertyName, IsRequired = false)]
        public virtual RoleElementCollection Roles
        {
            get { return (RoleElementCollection)this[AuthorizationPropertyName]; }
        }

        #endregion

        /// <summary>
        /// Built once, on first access, and then reused for the life of this element.
        /// </summary>
        public IEndpoint Endpoint
        {
            get { return endpoint ?? (endpoint = CreateEndpoint()); }
        }

        public EndpointBase CreateEndpoint()
        {
            return new EndpointBase
            {
                Uri = Uri,
                WsSecurityEnabled = WsSecurityEnabled,
                AuthenticationSettings = Authentication.CreateAuthenticationSettings(),
                AuthorizationManager = new AuthorizationManagerBase(Roles.Entries().Select(r => (IRoleDefinition)r.CreateRoleDefinition()).ToList()),
                OpenTimeout = OpenTimeout,
                CloseTimeout = CloseTimeout,
                TransferMode = TransferMode,
                PortSharingEnabled = PortSharingEnabled,
                ThrottlingSettings = ThrottlingSettings.BuildThrottlingSettings(MaxConcurrentCalls, MaxConcurrentInstances, MaxConcurrentSessions)
            };
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var endpointSettings = configurationObject as StoreFront.Model.WindowsServices.Common.Endpoint;
            if (endpointSettings == null)
            {
                // A wrong object type is reported as NullReferenceException, the same as in the
                // other config elements.
                throw new NullReferenceException("Endpoint");
            }
            Uri = endpointSettings.Uri;
            TransferMode = endpointSettings.TransferMode;
            Authentication.Set(endpointSettings.Authentication);
            Roles.Set(endpointSettings.Authorization.Roles);
        }

        public IConfigObject Get()
        {
            var endpointSettings = new StoreFront.Model.WindowsServices.Common.Endpoint
            {
                Uri = Uri,
                TransferMode = TransferMode,
                Authentication = Authentication.Get()
            };
            endpointSettings.Authorization.Roles = Roles.Get();
            return endpointSettings;
        }
    }
}
