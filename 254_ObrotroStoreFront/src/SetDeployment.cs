/*
 * Implements the PowerShell cmdlet that moves an existing deployment to a new host base URL and
 * re-roots every stored URL that was derived from the old one. ProcessRecord checks ShouldProcess
 * and confirms a deployment exists, then calls SetClusterAddress. SetClusterAddress captures the
 * old URL from the site before overwriting it. It then loads each group of features in turn (web
 * services, PNA redirect roots, roaming roots, store roots and receiver-for-web roots), edits each
 * one through a helper and saves it. After that it saves the framework controller and rewrites the
 * IIS default-page redirect. Most helpers keep each URL's path and join it to the new host base.
 * The CloudDeployment flag from the base class changes how audiences, the authentication endpoint
 * and the cloud customer domain are handled.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.Properties;
using Obrotro.DeliveryServices.CoreUtilities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using DiscoveryService = Obrotro.StoreFront.Model.Store.DiscoveryService;
using HostUtilities = Obrotro.StoreFrontConfiguration.HostUtilities;
using Resources = Obrotro.StoreFront.Properties.Resources;

namespace Obrotro.StoreFront
{
    [CmdletDescription("Update the existing deployment", "Update existing deployment settings including the host base url.")]
    [CmdletExample(
        ExampleName = "Update the host base url",
        ExampleCommand = "Set-STFDeployment -HostBaseUrl http://new.storefront.com",
        ExampleRemarks = "Change the host base url of the exsiting deployment to new.storefront.com."
        )]
    [Cmdlet(VerbsCommon.Set, "STFDeployment", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [OutputType(typeof(StoreFrontDeployment))]
    public class SetDeployment : DeploymentBase
    {
        [ValidateNotNull]
        [ValidateHostbaseUrl(true)]
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The host base url")]
        public string HostBaseUrl { get; set; }
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS site id of the deployment")]
        public long SiteId { get; set; }
        /// <summary>
        /// Re-validates and re-parses the string on every read, so each access yields a fresh Uri
        /// built from the current HostBaseUrl.
        /// </summary>
        private Uri HostBaseUri
        {
            get { return HostUtilities.ValidateHostBaseUrl(this.HostBaseUrl); }
        }

        /// <summary>
        /// Runs at construction, before parameter binding. A bound -SiteId therefore overrides this
        /// default-site id.
        /// </summary>
        public SetDeployment() { SiteId = FrameworkManagement.GetDefaultIISSiteID(); }
        /// <summary>
        /// Processes records from the input pipeline.
        /// This method will be called for each input received from the pipeline for this cmdlet. 
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(String.Format("{0}::ProcessRecord", CmdletName));

                // The new URL is the ShouldProcess target. With ConfirmImpact High this prompts
                // under the default preference, and -WhatIf returns false, so nothing is changed.
                if (!ShouldProcess(this.HostBaseUri.AbsoluteUri)) { return; }

                // The tracer is disposed when the block ends, including on an early return.
                using (this.CreateCmdletTracer(CmdletName))
                {
                    Uri hostBaseUrl = FrameworkManagement.GetDefaultHostBaseUrl();

                    if (hostBaseUrl == null)
                    {
                        WriteWarning(Resources.DeploymentDoesNotExist);
                        return;
                    }
                    // The rewrite happens only when HostBaseUrl was actually supplied as a
                    // parameter.
                    if (ParameterIsPresent("HostBaseUrl"))
                    {
                        DSCmdletBase.TraceLine(String.Format("{0}::Updating Hostbase Url", CmdletName));
                        SetClusterAddress(HostBaseUri, SiteId);
                    }
                }
                DSCmdletBase.TraceLine(String.Format("{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and its message is placed
                // inside the SetDeploymentFailure text.
                LogException(ex, 4, 2852, false);
                WriteError(new ErrorRecord(
                    new Exception(string.Format(Resources.SetDeploymentFailure, ex.Message), ex),
                    ex.GetType().FullName,
                    ErrorCategory.NotSpecified,
                    null));
            }
        }

        /// <summary>
        /// Order matters here. The old URL is read before SetSite replaces it, because audience
        /// names, beacons, discovery records and the default redirect are all matched against the
        /// old value.
        /// </summary>
        private void SetClusterAddress(Uri hostbaseUri, long siteId)
        {
            // Validate the uri supplied is valid
            HostUtilities.ValidateHostBaseUrl(hostbaseUri.ToString());

            // Get existing Hostbase and determine audience name
            var site = FrameworkManagement.GetSite(siteId);
            Uri oldHostbaseUri = site.HostbaseUrl;
            // Old audiences are found by this derived name, so it must be computed from the old
            // URL, not the new one.
            string oldAudienceIndex = HostUtilities.CreateAudienceName(oldHostbaseUri);
            WriteVerbose("Existing HostBaseUrl - {0}", oldHostbaseUri.AbsoluteUri);

            // Determine new audience name and set new Hostbase
            Uri newUri = hostbaseUri;
            // The site is updated before any feature is loaded, so every factory below sees the
            // new host base.
            FrameworkManagement.SetSite(siteId, newUri.AbsoluteUri, null);
            string newAudienceIndex = HostUtilities.CreateAudienceName(hostbaseUri);
            WriteVerbose("New HostBaseUrl - {0}", newUri);

            // Comparison ignores case, so the scheme "https" gives true and "http" gives false.
            // The result is pushed into each web service that already has a UseHttps entry.
            bool useHttps = hostbaseUri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);

            //Iterate through all web services
            List<StoreFrontWebService> allWebServices = FrameworkManagement.GetConfigBasedFeatures(new StoreFrontWebServiceFactory(siteId)).Cast<StoreFrontWebService>().ToList();
            // For every web service the routing URL, token managers and UseHttps flag are changed
            // first, then the service is saved once.
            foreach (StoreFrontWebService service in allWebServices)
            {
                WriteVerbose("Processing {0}", service);

                // modify generic StoreFrontWebServices
                SetHostBaseUrl_ModifyWebConfigCommon(newUri, service);
                SetHostBaseUrl_ModifyTokenManagerServices(oldAudienceIndex, newAudienceIndex, newUri, service);

                // Try setting the UseHttps flag
                SetUseHttps(useHttps, service, FrameworkManagement);

                service.Save();
            }

            // modify PNA Redirect services config
            List<PnaRedirectService> allRoots = FrameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(siteId)).Cast<PnaRedirectService>().ToList();
            // The legacy XML config URL of each PNA redirect root is re-rooted, then the root is
            // saved.
            foreach (PnaRedirectService root in allRoots)
            {
                WriteVerbose("Processing {0}", root);
                SetHostBaseUrl_ModifyRedirectLegacySupport(newUri, root);
                root.Save();
            }

            // modify roaming config
            List<RoamingService> allRoamingRoots = FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(siteId)).Cast<RoamingService>().ToList();
            // Cloud customer data is touched only for cloud deployments. Beacons and Store service
            // records are re-rooted for every deployment.
            foreach (RoamingService roamingRoot in allRoamingRoots)
            {
                WriteVerbose("Processing {0}", roamingRoot);
                if (this.CloudDeployment) SetHostBaseUrl_ModifyCloudSpecificHostData(newUri, oldHostbaseUri, roamingRoot);
                SetHostBaseUrl_ModifyRoaming(oldHostbaseUri, newUri, roamingRoot);
                roamingRoot.Save();
            }

            // modify discovery service records
            List<StoreService> allDiscoveryRoots = FrameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(siteId)).Cast<StoreService>().ToList();
            // Each store root gets its discovery record, unified experience endpoints and PNA
            // change-password URL rewritten before it is saved.
            foreach (StoreService storeRoot in allDiscoveryRoots)
            {
                WriteVerbose("Processing {0}", storeRoot);
                if (this.CloudDeployment) SetHostBaseUrl_ModifyCloudSpecificHostData(newUri, oldHostbaseUri, storeRoot);
                SetHostBaseUrl_ModifyDiscovery(oldHostbaseUri, newUri, storeRoot);
                SetHostBaseUrl_ModifyUnifiedExperienceEndpoints(newUri, storeRoot);
                SetHostBaseUrl_ModifyPnaLegacySupport(newUri, storeRoot);
                storeRoot.Save();
            }

            // modify receiver for web service record
            List<WebReceiverService> wrRoots = FrameworkManagement.GetRootConfigBasedFeatures(new WebReceiverServiceFactory(IisUtilities, this.SiteId)).Cast<WebReceiverService>().ToList();
            // The factory receives this.SiteId; SetClusterAddress is only ever called with SiteId,
            // so this is the same site.
            foreach (WebReceiverService wrRoot in wrRoots)
            {
                WriteVerbose("Processing {0}", wrRoot);
                if (this.CloudDeployment) SetHostBaseUrl_ModifyCloudSpecificHostData(newUri, oldHostbaseUri, wrRoot);
                SetHostBaseUrl_ModifyReceiverForWeb(newUri, wrRoot);
                wrRoot.Save();
            }

            // The framework controller is saved after every feature, which covers the feature
            // instance data that SetUseHttps edits through this controller.
            FrameworkManagement.FrameworkController.Save();

            //change default page redirection
            SetHostBaseUrl_ModifySiteDefaultPageRedirection(oldHostbaseUri, newUri);
        }

        private void SetHostBaseUrl_ModifyCloudSpecificHostData(Uri newHostBaseUrl, Uri oldHostBaseUrl, StoreFrontWebService service)
        {
            string oldStoreFrontDomain = oldHostBaseUrl.AbsoluteUri.TrimEnd(new char[] { '/' });
            // The domain is stored without a trailing slash.
            string newStoreFrontDomain = newHostBaseUrl.AbsoluteUri.TrimEnd(new char[] { '/' });
            if (oldStoreFrontDomain.Equals(newStoreFrontDomain, StringComparison.OrdinalIgnoreCase)) return;    //no change is required

            WriteVerbose("    - setting cloudCustomer StoreFrontDomain");
            {
                StoreService storeService = service as StoreService;
                if (storeService != null)
                {
                    ICloudCustomer cloudCustomer = storeService.StoreSettings["cloudCustomer"] as ICloudCustomer;
                    if (cloudCustomer != null)
                        cloudCustomer.StoreFrontDomain = newStoreFrontDomain;
                    return;
                }
            }
            {
                WebReceiverService receiverService = service as WebReceiverService;
                if (receiverService != null)
                {
                    ICloudCustomer cloudCustomer = receiverService.WebReceiverSettings["cloudCustomer"] as ICloudCustomer;
                    if (cloudCustomer != null)
                        cloudCustomer.StoreFrontDomain = newStoreFrontDomain;
                    return;
                }
            }
            {
                RoamingService storeService = service as RoamingService;
                if (storeService != null)
                {
                    ICloudCustomer cloudCustomer = storeService.RoamingSettings["cloudCustomer"] as ICloudCustomer;
                    if (cloudCustomer != null)
                        cloudCustomer.StoreFrontDomain = newStoreFrontDomain;
                }
            }
        }

        private void SetHostBaseUrl_ModifyReceiverForWeb(Uri newHostBaseUrl, WebReceiverService wrService)
        {
            Uri oldDiscoveryUrl = wrService.WebReceiver.ServerSettings.DiscoveryService.Url;
            wrService.WebReceiver.ServerSettings.DiscoveryService.Url = new Uri(HostUtilities.JoinUrlFragments(newHostBaseUrl.AbsoluteUri, oldDiscoveryUrl.LocalPath));
        }

        private void SetHostBaseUrl_ModifyWebConfigCommon(Uri hostbaseUrl, StoreFrontWebService storeFrontWebService)
        {
            WriteVerbose("    - setting routing HostBaseUrl");
            storeFrontWebService.Routing.HostbaseUrl = hostbaseUrl;
        }

        /// <summary>
        /// In cloud deployments the allowed audiences are replaced with an empty list. Otherwise,
        /// only audiences named with the old audience name or the literal "AllowedAudienceUrl" are
        /// pointed at the new URL and renamed to the new audience name. Trusted issuers are
        /// re-rooted in both cases.
        /// </summary>
        private void SetHostBaseUrl_ModifyTokenManagerServices(string oldAudienceIndex, string newAudienceIndex, Uri newUri, StoreFrontWebService storeFrontWebService)
        {
            TokenManagers TokenManagers = storeFrontWebService.TokenManagers;
            foreach (TokenManager TokenManager in TokenManagers)
            {
                WriteVerbose("    - checking TokenManager service {0}", TokenManager.DisplayName);

                if (CloudDeployment)
                {
                    WriteVerbose("        - setting allowed audiences to empty list");
                    TokenManager.AllowedAudiences = new Audiences();
                }
                else
                {
                    Audiences allowedAudiences = TokenManager.AllowedAudiences;
                    WriteVerbose("        - checking allowed audiences");
                    foreach (Audience audience in allowedAudiences)
                    {
                        // Renaming the audience means a later run finds it by the audience name
                        // derived from the then-current URL.
                        if (audience.Name == oldAudienceIndex || audience.Name == "AllowedAudienceUrl")
                        {
                            WriteVerbose("            - replacing audience {0}: {1}", audience.Name, audience.AudienceUri.AbsoluteUri);
                            audience.AudienceUri = newUri;
                            audience.Name = newAudienceIndex;
                        }
                    }
                }

                WriteVerbose("        - updating token issuers");
                TrustedIssuers trustedIssuers = TokenManager.TrustedIssuers;
                foreach (TrustedIssuer issuer in trustedIssuers)
                {
                    WriteVerbose("            - updating {0}", issuer.Url);
                    string issuerUri = issuer.Url;
                    // Empty issuers are skipped. Issuers whose URL contains "/authdomain/" are
                    // also left unchanged; only the others are moved onto the new host base.
                    if (!string.IsNullOrEmpty(issuerUri) && !IsUrlExternalDsAuthService(issuerUri))
                    {
                        Uri uriIssuerEP = new Uri(issuerUri);
                        issuer.Url = HostUtilities.JoinUrlFragments(newUri.AbsoluteUri, uriIssuerEP.LocalPath);
                    }
                }
            }
        }

        private void SetHostBaseUrl_ModifyRedirectLegacySupport(Uri newUri, PnaRedirectService pnaRedirectService)
        {
            WriteVerbose("    - updating legacy PNA Redirect support");
            Uri nfoUri = pnaRedirectService.PnaRedirect.XmlConfigUrl;
            // A root with no XML config URL is left unchanged.
            if (nfoUri != null)
            {
                pnaRedirectService.PnaRedirect.XmlConfigUrl = new Uri(HostUtilities.JoinUrlFragments(newUri.AbsoluteUri, nfoUri.LocalPath));
            }
        }

        private void SetHostBaseUrl_ModifyPnaLegacySupport(Uri newUri, StoreService storeService)
        {
            WriteVerbose("    - updating legacy PNA resources support");
            // A null or empty change-password URL means the setting is unused, so nothing is
            // rewritten.
            if (!String.IsNullOrEmpty(storeService.PNA.ChangePasswordUrl))
            {
                Uri cpUri = new Uri(storeService.PNA.ChangePasswordUrl);
                storeService.PNA.ChangePasswordUrl = HostUtilities.JoinUrlFragments(newUri.AbsoluteUri, cpUri.LocalPath);
            }
        }

        /// <summary>
        /// Internal beacons that are equal, as a Uri, to the old host base are replaced with the
        /// new one. Beacons with other paths are kept. Each Store service record is re-rooted and
        /// given a new Id.
        /// </summary>
        private void SetHostBaseUrl_ModifyRoaming(Uri oldHostbaseUri, Uri newHostbaseUri, RoamingService roaming)
        {
            WriteVerbose("    - checking internal beacons");
            Beacons internalBeacons = roaming.Roaming.Beacons.Internal;
            // Beacons with a null Path are filtered out before parsing.
            foreach (Beacon intBeacon in from beac in internalBeacons where beac.Path != null select beac)
            {
                Uri intBeaconUri = new Uri(intBeacon.Path);
                if (intBeaconUri == oldHostbaseUri)
                {
                    intBeacon.Path = newHostbaseUri.AbsoluteUri;
                }
            }

            WriteVerbose("    - checking service records");
            ServiceRecords serviceRecords = roaming.Roaming.ServiceRecords;
            foreach (ServiceRecord record in from sr in serviceRecords where sr.Type == ServiceType.Store select sr)
            {
                WriteVerbose("        - updating Store: $($serviceRecord.Description)");
                Uri srAddress = new Uri(record.Address);
                record.Address = HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri, srAddress.LocalPath);

                // The Id is the CRC32 of the lowercased new base joined to the lowercased path, so
                // URLs that differ only in letter case give the same Id.
                string srId = CRC32Calculator.GetCRC32Hash(HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri.ToLower(), srAddress.LocalPath.ToLower()));
                // use CRC32 calculator to convert HostBaseUrl/StorePath to CRC32
                record.Id = srId;

                Beacons serviceRecordBeacons = record.Beacons.Internal;
                foreach (Beacon srInternalBeacon in serviceRecordBeacons)
                {
                    Uri srInternalBeaconUri = new Uri(srInternalBeacon.Path);
                    if (srInternalBeaconUri == oldHostbaseUri)
                    {
                        srInternalBeacon.Path = newHostbaseUri.AbsoluteUri;
                    }
                }
            }
        }

        /// <summary>
        /// The discovery record's XML is rewritten by plain text replacement of the old absolute
        /// URI. Its SRID is then recomputed from the first Address element, and the store and
        /// authentication endpoints are re-rooted.
        /// </summary>
        private void SetHostBaseUrl_ModifyDiscovery(Uri oldHostbaseUri, Uri newHostbaseUri,
                                                                StoreService storeService)
        {
            WriteVerbose("    - updating Discovery endpoints and service record");
            DiscoveryService discovery = storeService.DiscoveryService;

            // In cloud deployments the authentication endpoint is neither parsed nor rewritten, so
            // it may be absent there.
            Uri discoveryAuthEndpoint = !this.CloudDeployment ? new Uri(discovery.AuthenticationEndpoint) : null;
            Uri discoveryStoreEndpoint = new Uri(discovery.StoreEndpoint);

            var srToUpdate = discovery.ServiceRecord;
            // srToUpdate refers to this same record, so the regex below reads the XML after the
            // URL replacement.
            discovery.ServiceRecord.InnerXml = srToUpdate.InnerXml.Replace(oldHostbaseUri.AbsoluteUri, newHostbaseUri.AbsoluteUri);
            
            // Regex to get the address value from service records
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(?<=\\<Address\\>).*?(?=\\<\\/Address\\>)");
            // Regex to get the SRID value from service records
            System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex("(?<=\\<SRID\\>).*?(?=\\<\\/SRID\\>)");

            // Only the first Address is hashed, but regex1.Replace writes that one hash into every
            // SRID element. If no Address is found, the SRID is left as it was.
            System.Text.RegularExpressions.Match match = regex.Match(srToUpdate.InnerXml);
            if (match.Success)
            {
                // Make a crc32 hashcode of the hostbaseurl
                string srId = CRC32Calculator.GetCRC32Hash(match.Value.ToLower());      
                // Reset the SRID portion with the new value
                srToUpdate.InnerXml = regex1.Replace(srToUpdate.InnerXml, srId);
            }
            
            if (!this.CloudDeployment)
            {
                discovery.AuthenticationEndpoint = HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri, discoveryAuthEndpoint.LocalPath);
            }
            // The store endpoint is re-rooted for every deployment, cloud or not.
            discovery.StoreEndpoint = HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri, discoveryStoreEndpoint.LocalPath);
        }

        private void SetHostBaseUrl_ModifyUnifiedExperienceEndpoints(Uri newHostbaseUri, StoreService storeService)
        {
            // Only the first endpoint with each id is used; either may be missing.
            ExternalEndpoint webUiEp = storeService.Routing.ExternalEndpoints.FirstOrDefault(ep => ep.Id == "WebUI");
            ExternalEndpoint webUiAuthEp = storeService.Routing.ExternalEndpoints.FirstOrDefault(ep => ep.Id == "WebUIAuthentication");

            WriteVerbose(" - setting HostBaseUrl in unified experience endpoints");
            // A missing endpoint is skipped; an existing one keeps its path under the new base.
            if (webUiEp != null) webUiEp.Url = new Uri(HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri, webUiEp.Url.LocalPath));
            if (webUiAuthEp != null) webUiAuthEp.Url = new Uri(HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri, webUiAuthEp.Url.LocalPath));
        }

        private void SetUseHttps(bool useHttps, StoreFrontWebService storeFrontWebService, IFrameworkManagement frameworkManagement)
        {
            Obrotro.DeliveryServices.Framework.Feature.Interfaces.IFeatureInstance fi = frameworkManagement.FrameworkController.GetInstance(storeFrontWebService.FeatureInstanceId);
            // The flag is only updated, never added. A feature instance without a UseHttps entry
            // keeps that absence. The value is stored as "True" or "False".
            if (fi.Data.ContainsKey("UseHttps"))
            {
                fi.Data["UseHttps"] = useHttps.ToString();
            }
        }

        private void SetHostBaseUrl_ModifySiteDefaultPageRedirection(Uri oldHostbaseUri, Uri newHostbaseUri)
        {
            WriteVerbose("`nProcessing IIS Site $siteId default redirect");
            // The current redirect is read for this site. If it is null or not a well-formed
            // absolute URI, it is left unchanged.
            string currentRedirect = IisUtilities.GetDefaultIISSite(this.SiteId);

            if (currentRedirect != null && Uri.IsWellFormedUriString(currentRedirect, UriKind.Absolute))
            {
                var curRedirectUrl = new Uri(currentRedirect);
                if (curRedirectUrl.Authority.StartsWith(oldHostbaseUri.Authority))
                {
                    IisUtilities.SetDefaultIISSite(HostUtilities.JoinUrlFragments(newHostbaseUri.AbsoluteUri, curRedirectUrl.LocalPath), this.SiteId);
                }
            }
        }

        public static bool IsUrlExternalDsAuthService(string url)
        {
            return (url.IndexOf("/authdomain/", StringComparison.OrdinalIgnoreCase) > -1);
        }
    }
}
