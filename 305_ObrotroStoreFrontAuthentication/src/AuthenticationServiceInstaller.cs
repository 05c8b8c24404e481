/*
 * Installs an authentication web application in a site and writes its token configuration.
 * AddAuthenticationService creates a stopped application pool, a self-signed certificate for the
 * pool's account, the web application and its features, then reads the resulting
 * AuthenticationService back and configures two token managers. The first is a producer that
 * issues tokens and trusts itself; the second is a default validation service that trusts the
 * producer. Both use one certificate through a shared key name. The instance fields isHttps and
 * the friendly name are set before the web application is added and are read by the
 * CreateProperties override. The pool is started only after the configuration is saved, and not on
 * cloud servers.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

#endregion

namespace Obrotro.StoreFront.Authentication
{
    public class AuthenticationServiceInstaller : InstallWebApplicationBase
    {
        /// <summary>
        /// Every installed authentication service uses this one pool name.
        /// </summary>
        private string authServiceApplicationPool = "Obrotro Delivery Services Authentication";
        /// <summary>
        /// This field and the next are overwritten on each AddAuthenticationService call, so an
        /// installer instance carries only the values from its latest call.
        /// </summary>
        private bool isHttps;
        private string authServicefriendlyName;
        private const string certificateFriendlyName = "Authentication Service";
        private const string eventSource = "Obrotro Authentication Service";
        /// <summary>
        /// Holds the same text as the group literal passed to AddMemberToGroup.
        /// </summary>
        private const string delegatedClaimFactoryUserGroup = "ObrotroDelegatedDirectoryClaimFactoryUsers";
        private const string authenticationTokenProducer = "Authentication Token Producer";
        private const string defaultTokenValidationServiceDisplayName = "Default Token Validation Service";
        private const string defaultTokenValidationService = "default";
        private const string sidClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";
        private const string directoryClaimType = "uri:obrotro.deliveryservices.claim.directoryproperties";
        /// <summary>
        /// Checked once per install for the "StoreFrontCloudDeployment" toggle.
        /// </summary>
        private IFeatureToggleState toggleState = new FeatureToggleState();

        public AuthenticationServiceInstaller(
          IFrameworkManagement management,
          ICertificateManagement certificateManagement,
          ISecurityGroupManagement securityGroupManagement,
          IIISUtilities IisUtilities) : base(management, certificateManagement, securityGroupManagement, IisUtilities)
        {
        }

        /// <summary>
        /// The friendly name defaults to the last segment of the virtual path, e.g.
        /// "/Obrotro/Auth" gives "Auth"; a trailing slash gives an empty name.
        /// </summary>
        public AuthenticationService AddAuthenticationService(
          long siteId,
          string virtualPath,
          string friendlyName = null)
        {
            try
            {
                // A path with no slash is used whole, so "Auth" gives "Auth".
                if (friendlyName == null)
                    friendlyName = virtualPath.Split('/').Last();
                Uri hostbaseUrl = FrameworkManagement.GetSite(siteId).HostbaseUrl;
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Virtual Path: {0}, Friendly Name: {1}", virtualPath, friendlyName));
                authServicefriendlyName = friendlyName;
                // Uri.Scheme is always lowercase, so the exact comparison is enough.
                isHttps = hostbaseUrl.Scheme.Equals("https");
                // The first id names the token producer and the second the validation service; the
                // producer's id is also reused as the key for its trusted issuer and relying party
                // entries.
                string tokenService1Id = Guid.NewGuid().ToString();
                string tokenService2Id = Guid.NewGuid().ToString();
                // The pool stays stopped while the application and its configuration are built; it
                // is started only after Save.
                IAppPool appPool = IISUtilities.CreateStoppedApplicationPool(authServiceApplicationPool);
                Trace.WriteLine("AuthenticationServiceInstaller::AddAuthenticationService: Created Authentication Application Pool");
                // The certificate is created for the pool's account; its thumbprint is stored
                // later under a random key name.
                X509Certificate2 certificate = CertificateManagement.CreateSelfSignedCertificate(certificateFriendlyName, appPool.Account.Value);
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Created Authentication certificate: {0}", certificate.Thumbprint));
                IWebApplicationInstance instance = Add(virtualPath, null, authServiceApplicationPool, siteId, "Obrotro Authentication Service");
                InstallWebFeatureBase webFeatureBase = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                // When the toggle is on, the cloud services feature is added before the
                // authentication feature.
                if (toggleState.IsEnabled("StoreFrontCloudDeployment"))
                    webFeatureBase.Add(FeatureConstants.CloudServicesFeatureType, instance);
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Adding Authentication Feature to Authentication WebApplication"));
                webFeatureBase.Add(FeatureConstants.AuthenticationFeatureType, instance);
                SecurityGroupManagement.AddMemberToGroup(appPool.Account.Value, "ObrotroDelegatedDirectoryClaimFactoryUsers", true);
                // The service is read back by site and virtual path after the web application
                // exists; First throws if it cannot be found.
                AuthenticationService authenticationService = (AuthenticationService)FrameworkManagement.GetRootConfigBasedFeatures(new AuthenticationServiceFactory(siteId)
                {
                    VirtualPath = virtualPath
                }).First();
                authenticationService.Routing.ServiceName = authServicefriendlyName;
                authenticationService.Routing.HostbaseUrl = hostbaseUrl;
                // This single key name links the certificate to every SigningId, DecipherId,
                // VerifyId and EncipherId set below.
                string certificateKeyname = Guid.NewGuid().ToString();
                authenticationService.Certificates.Add(new Certificate(certificateKeyname)
                {
                    Thumbprint = certificate.Thumbprint
                });
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Setup token producer service and route data..."));
                // The audience name is derived from the host base URL, and both token managers
                // allow this same audience.
                string audienceName = HostUtilities.CreateAudienceName(hostbaseUrl);
                TokenManager tokenManager1 = new TokenManager(tokenService1Id)
                {
                    DisplayName = "Authentication Token Producer"
                };
                // tokenManager2 and, later, tokenManager3 are the same object as tokenManager1, so
                // all of these settings land on the one producer added to the service.
                TokenManager tokenManager2 = tokenManager1;
                Audiences audiences = new Audiences();
                audiences.Add(new Audience(audienceName)
                {
                    AudienceUri = hostbaseUrl
                });
                tokenManager2.AllowedAudiences = audiences;
                TokenManager tokenManager3 = tokenManager1;
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Setting producer service issue tokens for the consumer"));
                // Tokens are signed with the shared certificate, with a default and maximum
                // lifetime of one hour unless a relying party entry overrides them.
                tokenManager3.RelyingParties.SigningId = certificateKeyname;
                tokenManager3.RelyingParties.DefaultLifetime = TimeSpan.FromHours(1.0);
                tokenManager3.RelyingParties.MaxLifetime = TimeSpan.FromHours(1.0);
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Making Producer service trust itself"));
                // The producer trusts itself as an issuer at the protocols endpoint under its own
                // virtual path and checks signatures with the same certificate.
                tokenManager3.TrustedIssuers.DecipherId = certificateKeyname;
                Uri uri1 = new Uri(HostUtilities.JoinUrlFragments(hostbaseUrl.AbsoluteUri, virtualPath, "/auth/v1/protocols"));
                TimeSpan timeSpan1 = TimeSpan.FromHours(1.0);
                // These apply only to the producer's relying party entry for itself: a one-hour
                // default and a 20-hour maximum, above the one-hour maximum set on the collection.
                TimeSpan timeSpan2 = TimeSpan.FromHours(20.0);
                tokenManager3.TrustedIssuers.Add(new TrustedIssuer(tokenService1Id)
                {
                    VerifyId = certificateKeyname,
                    Url = uri1.AbsoluteUri
                });
                tokenManager3.RelyingParties.Add(new RelyingParty(tokenService1Id)
                {
                    EncipherId = certificateKeyname,
                    DefaultLifetime = timeSpan1,
                    MaxLifetime = timeSpan2
                });
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Creating Token Validation Service: {0}", defaultTokenValidationServiceDisplayName));
                TokenManager tokenManager4 = new TokenManager(tokenService2Id)
                {
                    DisplayName = "Default Token Validation Service"
                };
                // tokenManager5 and tokenManager6 are the same object as tokenManager4, the
                // validation service.
                TokenManager tokenManager5 = tokenManager4;
                audiences = new Audiences();
                audiences.Add(new Audience(audienceName)
                {
                    AudienceUri = hostbaseUrl
                });
                tokenManager5.AllowedAudiences = audiences;
                TokenManager tokenManager6 = tokenManager4;
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Creating TVS: {0}", "default"));
                // The validator named "default" points at the validation service through its id.
                TokenValidator tokenValidator = new TokenValidator("default")
                {
                    VerifyingTokenServiceId = tokenService2Id
                };
                authenticationService.Authentication.TokenValidators.Add(tokenValidator);
                tokenManager6.TrustedIssuers.DecipherId = certificateKeyname;
                Uri uri2 = new Uri(HostUtilities.JoinUrlFragments(hostbaseUrl.AbsoluteUri, virtualPath, "/auth/v1/token"));
                // The validation service trusts the producer's id, but at the token endpoint
                // rather than the protocols endpoint.
                tokenManager6.TrustedIssuers.Add(new TrustedIssuer(tokenService1Id)
                {
                    Url = uri2.AbsoluteUri,
                    VerifyId = certificateKeyname
                });
                // The producer also issues tokens to the validation service, encrypted with the
                // shared certificate; this entry sets no lifetimes, so the collection's one-hour
                // values apply.
                tokenManager3.RelyingParties.Add(new RelyingParty(tokenService2Id)
                {
                    EncipherId = certificateKeyname
                });
                // The validator is given the SID claim type and the directory properties claim
                // type.
                tokenValidator.Claims.Add(new Claim("SIDClaimType")
                {
                    Type = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid"
                });
                tokenValidator.Claims.Add(new Claim("DirectoryClaimType")
                {
                    Type = "uri:obrotro.deliveryservices.claim.directoryproperties"
                });
                // The producer, not the validation service, becomes the service's token service.
                authenticationService.Authentication.TokenServiceId = tokenService1Id;
                authenticationService.TokenManagers.Add(tokenManager3);
                authenticationService.TokenManagers.Add(tokenManager6);
                // All configuration edits above must come before this Save, or they are not
                // persisted.
                authenticationService.Save();
                if (!ServerInfo.LocalServer.IsCloudServer)
                    IISUtilities.StartApplicationPool(authServiceApplicationPool);
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Service Configured, Virtual Path: {0}, SiteId: {1}", virtualPath, siteId));
                return authenticationService;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddAuthenticationService: Failed to add Authentication Service WebApplicationInstance: Virtual Path: {0}. {1}", virtualPath, ex));
                // Failures are traced with the virtual path and rethrown unchanged.
                throw;
            }
        }

        protected override Dictionary<string, string> CreateProperties()
        {
            Dictionary<string, string> properties = base.CreateProperties();
            // bool.ToString writes "True" or "False"; Dictionary.Add throws if the base properties
            // already contain either key.
            properties.Add("UseHttps", isHttps.ToString());
            properties.Add("Friendly Name", authServicefriendlyName);
            return properties;
        }
    }
}
