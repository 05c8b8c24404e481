using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using ModelMode = Obrotro.StoreFront.Model.Authentication.CredentialValidationMode;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    /// <summary>
    /// The GallaVik settings section (obrotro.deliveryservices/gallaVik): the SSO credential mode and the
    /// trusted gateways with their members and callback web services. Get and Set copy it to and from
    /// a NetscalerAuthentication object.
    /// </summary>
    public class GallaVikSection : ConfigurationSection, IAuthenticationSettingsSection, IConfigManagement
    {
        private const string CredentialValidationModeAttribute = "credentialValidationMode";
        private const string ClaimsFactoryNameAttribute = "claimsFactoryName";
        private const string GatewaysElement = "gateways";

        [ConfigurationProperty(CredentialValidationModeAttribute, DefaultValue = Abstractions.CredentialValidationMode.password)]
        public Abstractions.CredentialValidationMode CredentialValidationMode
        {
            get { return (Abstractions.CredentialValidationMode)this[CredentialValidationModeAttribute]; }
            set { this[CredentialValidationModeAttribute] = value; }
        }

        [ConfigurationProperty(ClaimsFactoryNameAttribute, DefaultValue = "")]
        public string ClaimsFactoryName
        {
            get { return (string)this[ClaimsFactoryNameAttribute]; }
            set { this[ClaimsFactoryNameAttribute] = value; }
        }

        [ConfigurationProperty(GatewaysElement)]
        public GatewayClusterCollection Gateways
        {
            get { return (GatewayClusterCollection)this[GatewaysElement]; }
        }

        public string SectionName
        {
            get { return SectionInformation.Name; }
        }

        public IConfigObject Get()
        {
            var settings = new NetscalerAuthentication
            {
                CredentialValidationMode = (ModelMode)(int)CredentialValidationMode,
                ClaimsFactoryName = ClaimsFactoryName
            };
            foreach (var gateway in Gateways.Entries())
            {
                var netscalerGateway = new NetscalerGateway(gateway.Name);
                netscalerGateway.Members.AddRange(gateway.Members.Entries().Select(member => new Member
                {
                    Name = member.Name,
                    Address = member.Address,
                    NetScalerTrustCertificates = (Certificates)member.TrustCertificates.Get()
                }));
                foreach (var endpoint in gateway.WebServices.Entries())
                {
                    netscalerGateway.NetscalerEndpoints.Add(new NetscalerEndpoint(endpoint.Name) { WebServiceUri = endpoint.Uri });
                }
                settings.NetscalerGateways.Add(netscalerGateway);
            }
            return settings;
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var settings = configurationObject as NetscalerAuthentication;
            if (settings == null)
            {
                throw new NullReferenceException("NetscalerAuthentication");
            }
            CredentialValidationMode = (Abstractions.CredentialValidationMode)(int)settings.CredentialValidationMode;
            ClaimsFactoryName = settings.ClaimsFactoryName ?? string.Empty;
            Gateways.Clear();
            foreach (var netscalerGateway in settings.NetscalerGateways)
            {
                var gateway = new GatewayClusterElement { Name = netscalerGateway.Name };
                foreach (var member in netscalerGateway.Members)
                {
                    var memberElement = new GatewayMemberElement { Name = member.Name, Address = member.Address ?? string.Empty };
                    memberElement.TrustCertificates.Set(member.NetScalerTrustCertificates);
                    gateway.Members.Add(memberElement);
                }
                foreach (var endpoint in netscalerGateway.NetscalerEndpoints)
                {
                    gateway.WebServices.Add(new WebServiceEndpointElement { Name = endpoint.Name, Uri = endpoint.WebServiceUri });
                }
                Gateways.Add(gateway);
            }
        }
    }

    /// <summary>One trusted gateway (a cluster of members sharing its callback web services).</summary>
    public class GatewayClusterElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("members")]
        public GatewayMemberCollection Members
        {
            get { return (GatewayMemberCollection)this["members"]; }
        }

        [ConfigurationProperty("webServices")]
        public WebServiceEndpointCollection WebServices
        {
            get { return (WebServiceEndpointCollection)this["webServices"]; }
        }
    }

    [ConfigurationCollection(typeof(GatewayClusterElement))]
    public class GatewayClusterCollection : ConfigurationElementCollection<string, GatewayClusterElement>
    {
    }

    /// <summary>A gateway member: its name, its address and the certificates it is trusted by.</summary>
    public class GatewayMemberElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("address", DefaultValue = "")]
        public string Address
        {
            get { return (string)this["address"]; }
            set { this["address"] = value; }
        }

        [ConfigurationProperty("netScalerTrustCertificates")]
        public CertificateCollection TrustCertificates
        {
            get { return (CertificateCollection)this["netScalerTrustCertificates"]; }
        }
    }

    [ConfigurationCollection(typeof(GatewayMemberElement))]
    public class GatewayMemberCollection : ConfigurationElementCollection<string, GatewayMemberElement>
    {
    }

    /// <summary>A callback web service of the gateway (its AuthService.asmx).</summary>
    public class WebServiceEndpointElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("uri", IsRequired = true)]
        public Uri Uri
        {
            get { return (Uri)this["uri"]; }
            set { this["uri"] = value; }
        }
    }

    /// <summary>The callback web services, tried in order; a failed one is skipped for ignoreFailedEndpointDuration.</summary>
    [ConfigurationCollection(typeof(WebServiceEndpointElement))]
    public class WebServiceEndpointCollection : ConfigurationElementCollection<string, WebServiceEndpointElement>
    {
        [ConfigurationProperty("ignoreFailedEndpointDuration", DefaultValue = "00:01:00")]
        public TimeSpan IgnoreFailedEndpointDuration
        {
            get { return (TimeSpan)this["ignoreFailedEndpointDuration"]; }
            set { this["ignoreFailedEndpointDuration"] = value; }
        }
    }
}
