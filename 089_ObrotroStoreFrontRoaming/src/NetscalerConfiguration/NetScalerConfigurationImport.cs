namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Model = Obrotro.StoreFront.Model.Roaming;
    using Properties = Obrotro.StoreFront.Roaming.Properties;

    public class NetScalerConfigurationImport
    {
        private const string GallaVikProtocolName = "GallaVik";

        private readonly IFrameworkManagement frameworkManagement;

        private readonly ICertificateManagement certificateManagement;

        private readonly RoamingManagement roamingManagementBase;
        private readonly IIISUtilities iisUtilities;
        private readonly IRequestGatewayUrl requestGatewayUrl;

        public NetScalerConfigurationImport(
            ICertificateManagement certificateManagement,
            IFrameworkManagement frameworkManagement,
            IIISUtilities iisUtilities,
            IRequestGatewayUrl requestGatewayUrl)
        {
            this.certificateManagement = certificateManagement;
            this.frameworkManagement = frameworkManagement;
            this.iisUtilities = iisUtilities;
            this.requestGatewayUrl = requestGatewayUrl;

            this.roamingManagementBase = new RoamingManagement(this.frameworkManagement);
        }

        public List<DocumentValidation> Import(NetScalerConfigurationDocument configurationDocument, RoamingService roamingService, List<RoamingGateway> gatewaysToReplace = null, bool validateOnly = false, bool alwaysCreateNew = false)
        {
            if (configurationDocument == null)
            {
                throw new ArgumentNullException("configurationDocument");
            }

            try
            {
                var documentValidations = new List<DocumentValidation>();
                var currentHostBaseUrl = this.frameworkManagement.GetDefaultHostBaseUrl();

                // There may be multiple gateways defined so work out the gateways used for this store
                var importGateways =
                    configurationDocument.Document.Gateways.Where(gw => RoamingExtensions.GatewayIsForServer(gw, currentHostBaseUrl)).Take(1).ToList();

                // Import the gateways
                foreach (var importGateway in importGateways)
                {
                    var importedGateway = this.ImportRoamingGateway(importGateway, roamingService, documentValidations, gatewaysToReplace ?? new List<RoamingGateway>(), validateOnly, alwaysCreateNew);

                    // Sites and stores are re-pointed only after a real import with no non-Message
                    // validation so far. When ImportRoamingGateway returns null it has always
                    // added a non-Message item, so the Logon access is not reached in that case.
                    if (!validateOnly && documentValidations.All(itm => itm.Severity == DocumentValidationSeverity.Message) && importGateway.ReceiverForWebSites != null && importedGateway.Logon != GatewayLogonType.Domain)
                    {
                        // Update the RFW based stores by importing all the service instances for use remote access to access
                        foreach (var receiverForWebSite in importGateway.ReceiverForWebSites.Where(rfw => RoamingExtensions.ReceiverForWebsiteIsForServer(rfw, currentHostBaseUrl)))
                        {
                            var rfwFactory = new WebReceiverServiceFactory(this.iisUtilities, this.frameworkManagement.GetDefaultIISSiteID());
                            // The trailing slash is trimmed so the virtual path matches how site
                            // paths are looked up, e.g. "/Obrotro/StoreWeb/" becomes
                            // "/Obrotro/StoreWeb".
                            rfwFactory.VirtualPath = receiverForWebSite.ReceiverUri.LocalPath.TrimEnd('/');
                            var updateRfw =
                                this.frameworkManagement.GetRootConfigBasedFeatures(rfwFactory)
                                    .Cast<WebReceiverService>()
                                    .FirstOrDefault();

                            // If the RFW site does not exist, it is probably not installed: Log but do not Fail
                            if (updateRfw != null)
                            {
                                this.ConfigureReceiverRemoteAccess(roamingService, importedGateway, updateRfw);
                            }
                        }
                    }
                }

                // Validation-only runs and runs with any problem stop here, so no certificates are
                // imported unless gateways were actually written.
                if (validateOnly || documentValidations.Any(itm => itm.Severity != DocumentValidationSeverity.Message))
                {
                    return documentValidations;
                }

                // Certificates are only added when at least one gateway was imported, and only
                // those whose thumbprint belongs to an imported gateway and is not already in the
                // certificate store.
                if (importGateways.Any())
                {
                    // Import any certificates that have not yet been imported
                    foreach (var certificate in configurationDocument.Certificates.Where(
                                certificate =>
                                this.certificateManagement.GetCertificate(certificate.Thumbprint) == null &&
                                importGateways.SelectMany(gw => gw.CertificateThumbprints).Contains(
                                    certificate.Thumbprint,
                                    StringComparer.OrdinalIgnoreCase)))
                    {
                        // Comparing the two strings in a case insensitive way since the thumbprints are returned as a string and are expected to be upper hex
                        Trace.WriteLine(string.Format("NetScalerConfigurationImport::Import: Importing the NetScaler certificate {0}.", certificate.Thumbprint));
                        this.certificateManagement.AddCertificate(certificate);
                    }
                }

                return documentValidations;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("NetScalerConfigurationImport::Import: An error importing the NetScaler configuration. {0}.", ex));
                // The exception is rethrown after tracing, so the caller still sees the failure.
                // Any changes saved before it remain in place.
                throw;
            }
        }

        private void ConfigureReceiverRemoteAccess(
            RoamingService roamingService,
            RoamingGateway roamingGateway,
            WebReceiverService updateRfw)
        {
            Trace.WriteLine("NetScalerConfigurationImport::ConfigureReceiverRemoteAccess: Enabling Receiver for Web sites for remote access.");

            // Update the RFW server to accept remote access. The store access will be updated when the store is updated
            if (!updateRfw.WebReceiver.ServerSettings.Authentication.Methods.Contains(GallaVikProtocolName))
            {
                Trace.WriteLine(
                    string.Format(
                        "NetScalerConfigurationImport::ConfigureReceiverRemoteAccess: Configuring Receiver for Web site with url {0} for remote access.",
                        updateRfw.VirtualPath));

                updateRfw.WebReceiver.ServerSettings.Authentication.Methods.Add(GallaVikProtocolName);
                updateRfw.Save();
            }

            // The store is looked up on the same IIS site as the web site, using the store path
            // the web site points at.
            var storeFactory =
                new StoreServiceFactory(updateRfw.SiteId) { VirtualPath = updateRfw.StoreServiceVirtualPath };
            var storeRoaming =
                this.frameworkManagement.GetRootConfigBasedFeatures(storeFactory)
                    .Cast<StoreService>()
                    .FirstOrDefault();

            // A missing store or authentication service is traced and skipped so the remaining web
            // sites are still processed.
            if (storeRoaming == null)
            {
                Trace.WriteLine(
                    string.Format(
                        "NetScalerConfigurationImport::RegisterStoreGateways: The store corresponding to the NetScaler mapping {0} was not found.",
                        updateRfw.StoreServiceVirtualPath));
                return;
            }

            var authStore = GetStoreAuthenticationService(storeRoaming);
            if (authStore == null)
            {
                Trace.WriteLine(
                    string.Format(
                        "NetScalerConfigurationImport::RegisterStoreGateways: The stores corresponding authentication server {0} was not found.",
                        storeRoaming.AuthenticationServiceVirtualPath));
                return;
            }

            // Ensure the Obrotro Gateway Basic protocol is enabled
            authStore.Authentication.ProtocolChoices.First(
                prot => prot.Name.Equals(GallaVikProtocolName)).Enabled = true;

            Trace.WriteLine(string.Format("NetScalerConfigurationImport::RegisterStoreGateways: Register the import gateway '{0}' with the store service {1}.", roamingGateway.Id, storeRoaming));

            var netScalerSettings = authStore.AuthenticationSettings.GetAuthenticationSetting<NetscalerAuthentication>();
            // Only the smart card with fallback logon validates credentials by certificate. Every
            // other logon type uses user name and password.
            if (roamingGateway.Logon == Model.GatewayLogonType.SmartCard)
            {
                netScalerSettings.CredentialValidationMode = CredentialValidationMode.Kerberos;
            }
            else
            {
                netScalerSettings.CredentialValidationMode =
                    CredentialValidationMode.Password;
            }

            // The count includes the gateway just added in ImportRoamingGateway, so a count of one
            // means it is the only gateway. Only then is it registered as the optimal gateway.
            if (roamingService.Roaming.Gateways.Count == 1)
            {
                // There is only one Gateway then Register it as the Optimal Gateway
                this.roamingManagementBase.AddGatewayToStore(storeRoaming, authStore, roamingService, roamingGateway, true, false);
            }
            else
            {
                this.roamingManagementBase.AddGatewayToStore(storeRoaming, authStore, roamingService, roamingGateway, false, false);
            }

            // The store, roaming service and authentication service are saved one after another,
            // so a failure part way leaves the earlier saves in place.
            storeRoaming.Save();
            roamingService.Save();
            authStore.Save();
        }

        private RoamingGateway ImportRoamingGateway(Gateway gateway, RoamingService roamingService, List<DocumentValidation> documentValidation, List<RoamingGateway> gatewaysToReplace, bool validateOnly = false, bool alwaysCreateNew = false)
        {
            if (gatewaysToReplace == null)
            {
                throw new ArgumentNullException("gatewaysToReplace");
            }

            string suggestedCallbackUrl = null;
            bool callbackUrlValid = false;
            // An empty callback URL in the document is replaced with one derived from the gateway
            // address. That value may itself be null when no address is given.
            suggestedCallbackUrl = string.IsNullOrEmpty(gateway.CallbackUrl) ? this.GetSuggestedCallbackUrl(gateway) : gateway.CallbackUrl;

            // Some auth types need the callback URI to be set so if we can resolve it
            // pass it along in the validation item and if all OK update the gateway definition
            var lookupResult = this.VerifyCallbackUrl(suggestedCallbackUrl);
            callbackUrlValid = lookupResult == CallbackLookupResult.Success;
            // The callback URL is written back into the document gateway only for auth types that
            // need it. Domain and RSA keep their original value.
            if (GatewayAuthTypeRequiresCallback(gateway.GatewayAuthType))
            {
                gateway.CallbackUrl = suggestedCallbackUrl;
            }

            // Look for any gateways already defined with the same configuration;
            var existingGateway = alwaysCreateNew ? new List<RoamingGateway>() :
                roamingService.Roaming.Gateways.FindNetScalerGatewayUsingCriteria(gateway.AddressUri);

            // Check for error conditions
            if (existingGateway.Count > 1 && !gatewaysToReplace.Any() && !alwaysCreateNew)
            {
                // Error: The gateway being imported matches multiple gateways in the configuration
                var validationItem = new DocumentValidationMultipleMatches(Properties.Resources.ImportGatewayMultipleDefinitions, gateway, existingGateway, suggestedCallbackUrl, callbackUrlValid, lookupResult);
                documentValidation.Add(validationItem);
                return null;
            }

            // A single match always overrides any caller-supplied replacement list.
            if (existingGateway.Count == 1)
            {
                // replace the gatewaysToReplace list with the single matching gateway
                gatewaysToReplace = new List<RoamingGateway> { existingGateway.First() };
            }

            // The old gateway should be deleted and the new one associated with the store in its place.
            RoamingGateway importGateway;

            // Create the gateway that will represent this gateway in the store
            if (validateOnly)
            {
                // An empty auth type defaults to Domain, matching how PopulateGateway parses it.
                var logonType = !string.IsNullOrEmpty(gateway.GatewayAuthType) ? EnumParser<ImportLogonType>.Parse(gateway.GatewayAuthType) : ImportLogonType.Domain;
                // Smart card auth is only allowed on domain-joined hosts. This check runs only
                // when validating, so a real import relies on an earlier validation pass.
                if (!HostUtilities.IsDomainMember() && IsSmartCardLoginType(logonType))
                {
                    // Not joined to a domain and the auth type does not support explicit authentication
                    documentValidation.Add(
                        new DocumentValidationReplacement(
                            Properties.Resources.ImportGatewayCannotUseSmartCardWhenNonDomainJoined,
                            gateway, existingGateway.FirstOrDefault(), suggestedCallbackUrl, callbackUrlValid, lookupResult));
                    return null;
                }

                // The add preview builds a throwaway gateway to report what would be created. It
                // is never added to the service.
                if (existingGateway.Count == 0)
                {
                    // This gateway defintion is not used
                    importGateway = new RoamingGateway(Guid.NewGuid().ToString());
                    PopulateGateway(gateway, importGateway, roamingService, false);

                    var validationItem = new DocumentValidationAdd(
                        Properties.Resources.ImportGatewayAddDefinition,
                        importGateway,
                        suggestedCallbackUrl,
                        callbackUrlValid,
                        lookupResult);
                    documentValidation.Add(validationItem);
                }
                else if (existingGateway.Count == 1)
                {
                    // The gateway is used by one gateway
                    var validationItem = new DocumentValidationReplacement(
                        Properties.Resources.ImportGatewayOverwriteDefinition,
                        gateway,
                        existingGateway.First(),
                        suggestedCallbackUrl,
                        callbackUrlValid,
                        lookupResult);
                    documentValidation.Add(validationItem);
                }
                else if (existingGateway.Count > 1)
                {
                    // With several matches, a replacement is reported only for the matches the
                    // caller chose to replace.
                    foreach (var destGateway in existingGateway.Where(
                        dest => gatewaysToReplace.Select(gw => gw.Id).Contains(dest.Id)))
                    {
                        // This is encountered when validation a configuration made from a configuration export and not from
                        // the StoreFront user interface
                        var validationItem = new DocumentValidationReplacement(
                            Properties.Resources.ImportGatewayOverwriteDefinition,
                            gateway,
                            destGateway,
                            suggestedCallbackUrl,
                            callbackUrlValid,
                            lookupResult);
                        documentValidation.Add(validationItem);
                    }
                }

                // Any further validation for STABalance here
                if (gateway.StaLoadBalance)
                {
                    // if there are two or more STAs for the gateway they can be load balanced
                    if (gateway.Stas == null || gateway.Stas.Length < 2)
                    {
                        documentValidation.Add(new DocumentValidation(Properties.Resources.StaLoadBalanceInvalidSetting, DocumentValidationSeverity.Message));
                    }
                }

                // Add a warning that the callback URL is not valid if it was not previously set
                if (!callbackUrlValid)
                {
                    // An unverified callback URL is reported with Valid severity, so it shows as a
                    // note and does not block the import.
                    documentValidation.Add(new DocumentValidation(string.Format(Properties.Resources.ImportConfigurationCallbackNotVerified, suggestedCallbackUrl), DocumentValidationSeverity.Message));
                }

                return null;
            }

            // apply the configuration to the service class
            importGateway = new RoamingGateway(Guid.NewGuid().ToString());
            PopulateGateway(gateway, importGateway, roamingService, false);
            roamingService.Roaming.Gateways.Add(importGateway);
            roamingService.Save();

            // Stores are re-pointed to the new gateway before the old ones are removed, while
            // their optimal gateway entries still name the old ids.
            this.RewireOptimalGatewayForStore(roamingService, existingGateway, importGateway);

            if (existingGateway.Count > 0)
            {
                // Remove the gateways being replaced
                foreach (var oldGateway in gatewaysToReplace)
                {
                    this.roamingManagementBase.RemoveRoamingGateway(oldGateway, roamingService);
                }
            }

            // If there is a new gateway retain the name of the old
            if (gatewaysToReplace.Any())
            {
                // The old name is applied after PopulateGateway has generated a unique one, so the
                // replacement keeps the name users already know.
                importGateway.Name = gatewaysToReplace.First().Name;
            }

            roamingService.Save();
            return importGateway;
        }

        private void RewireOptimalGatewayForStore(RoamingService roamingService, List<RoamingGateway> importGatewayDestination, RoamingGateway newGateway)
        {
            // Find the stores that use any of the replaced gateways as an optimal gateway
            var storeServices =
                this.frameworkManagement.GetRootConfigBasedFeatures(
                    new StoreServiceFactory(this.frameworkManagement.GetDefaultIISSiteID()))
                    .Cast<StoreService>()
                    .Where(store => RoamingExtensions.StoreUsesOptimalGateway(store, importGatewayDestination));

            foreach (var storeServive in storeServices)
            {
                foreach (var roamingGateway in importGatewayDestination)
                {
                    // Entries are matched by gateway id. Each matching entry is removed and a new
                    // one is added for the new gateway, copying its farms, zones and launch flags.
                    var optimalGateway = storeServive.OptimalGatewaysForFarms.FirstOrDefault(
                        gw => gw.Key.Equals(roamingGateway.Id));
                    if (optimalGateway != null)
                    {
                        // Remove this and register the new one
                        storeServive.OptimalGatewaysForFarms.Remove(optimalGateway);
                        this.roamingManagementBase.AddOptimalLaunchGatewayToStore(
                            storeServive,
                            roamingService,
                            newGateway,
                            optimalGateway.Farms,
                            optimalGateway.Zones,
                            optimalGateway.NeverLaunchThroughGateway,
                            optimalGateway.EnabledOnDirectAccess);
                    }
                }

                // Each affected store is saved together with the roaming service inside the loop,
                // so stores already updated stay updated if a later one fails.
                storeServive.Save();
                roamingService.Save();
            }
        }

        private static void PopulateGateway(Gateway gateway, RoamingGateway roamingGateway, RoamingService roamingService, bool existingGateway)
        {
            roamingGateway.Version = Model.GatewayVersion.Version10_0_69_4;
            // When the auth type is empty it defaults to Domain. A value that does not parse is
            // left to EnumParser, unlike GatewayAuthTypeRequiresCallback, which passes a Domain
            // default.
            var gatewaylogonType = !string.IsNullOrEmpty(gateway.GatewayAuthType) ? EnumParser<ImportLogonType>.Parse(gateway.GatewayAuthType) : ImportLogonType.Domain;
            Model.GatewayLogonType logonType = Model.GatewayLogonType.None;
            Model.GatewayLogonType fallbackLogonType = Model.GatewayLogonType.None;
            if (!existingGateway)
            {
                // The name is taken from the gateway host, or from the GSLB host when the address
                // host is empty, together with the address port. AddressUri is dereferenced here
                // even when it is null.
                roamingGateway.Name = roamingService.Roaming.Gateways.GenerateUniqueName(
                    !string.IsNullOrEmpty(gateway.AddressUri.Host)
                        ? gateway.AddressUri.Host
                        : gateway.GslbAddressUri.Host,
                    gateway.AddressUri.Port);
            }

            // The location falls back to the GSLB address when no gateway address is given.
            roamingGateway.Location = gateway.AddressUri ?? gateway.GslbAddressUri;
            roamingGateway.GslbLocation = gateway.GslbAddressUri;
            roamingGateway.NetScalerImport = true;

            // If the gateway is using smart card authentication and the machine is not domain joined the logon type is sent to the
            // NetScaler as explicit authentication
            if (IsSmartCardLoginType(gatewaylogonType) && HostUtilities.IsDomainMember())
            {
                logonType = GetSmartCardLogonType(gatewaylogonType, out fallbackLogonType);
            }
            else
            {
                logonType = GetLogonType(gatewaylogonType);
            }
            roamingGateway.Logon = logonType;
            roamingGateway.SmartCardFallback = fallbackLogonType;
            roamingGateway.NetScalerGatewayMode = gateway.GatewayMode;
            roamingGateway.Edition = EnumParser<Edition>.Parse(gateway.GatewayEdition);
            // Load balancing is only kept when more than one STA is listed. Otherwise it is always
            // off.
            roamingGateway.StasUseLoadBalancing = gateway.Stas != null && gateway.Stas.Length > 1
                                                      ? gateway.StaLoadBalance
                                                      : false;

            // Set the gateway virtual IP address
            roamingGateway.IpAddress = gateway.VipAddress;

            // Set the callback URL if provided, verification of the URL is made before this point
            roamingGateway.CallbackUrl = !string.IsNullOrEmpty(gateway.CallbackUrl) ? new Uri(gateway.CallbackUrl) : null;

            // Reset the STAs
            roamingGateway.SecureTicketAuthorityUrls.Clear();
            if (gateway.Stas != null)
            {
                foreach (var sta in gateway.Stas)
                {
                    roamingGateway.SecureTicketAuthorityUrls.Add(
                        new SecureTicketAuthorityUrl(sta.Id, sta.Url, false, ""));
                }
            }

            // and the cached certificates
            roamingGateway.NetScalerTrustCertificates.Clear();
            // Empty thumbprints are skipped. Each trusted certificate entry gets a fresh id on
            // every import.
            foreach (var thumbprint in gateway.CertificateThumbprints)
            {
                if (!string.IsNullOrEmpty(thumbprint))
                {
                    roamingGateway.NetScalerTrustCertificates.Add(new Certificate(Guid.NewGuid().ToString()) { Thumbprint = thumbprint });
                }
            }
        }

        private AuthenticationService GetStoreAuthenticationService(StoreService storeService)
        {
            // An empty authentication path returns null, and the caller skips the store.
            if (!string.IsNullOrEmpty(storeService.AuthenticationServiceVirtualPath))
            {
                var authenticationServiceFactory =
                new AuthenticationServiceFactory(storeService.SiteId) { VirtualPath = storeService.AuthenticationServiceVirtualPath };
                var authenticationStore =
                    this.frameworkManagement.GetRootConfigBasedFeatures(authenticationServiceFactory)
                        .Cast<AuthenticationService>()
                        .FirstOrDefault();
                return authenticationStore;
            }

            return null;
        }

        private string GetSuggestedCallbackUrl(Gateway gateway)
        {
            var gatewayAddress = !string.IsNullOrEmpty(gateway.Address) ? gateway.Address : gateway.GslbAddress;

            if (!string.IsNullOrEmpty(gatewayAddress))
            {
                var combinedUri = new Uri(gatewayAddress);
                var suggestedCallbackUrlUri = new Uri(combinedUri, "/ObneZoService/AuthService.asmx");
                return suggestedCallbackUrlUri.AbsoluteUri;
            }

            return null;
        }

        private CallbackLookupResult VerifyCallbackUrl(string callbackUrl)
        {
            return this.requestGatewayUrl.TryResolveGatewayUrl(callbackUrl);
        }

        private static bool GatewayAuthTypeRequiresCallback(string gatewayAuthType)
        {
            // Missing or unparsable auth types default to Domain, so they never need a callback.
            ImportLogonType logonType = EnumParser<ImportLogonType>.Parse(gatewayAuthType, ImportLogonType.Domain);
            if (logonType == ImportLogonType.Domain || logonType == ImportLogonType.RSA)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method must only get non-smart card types. Every smart card type throws, whichever
        /// domain state the host is in.
        /// </summary>
        private static Model.GatewayLogonType GetLogonType(ImportLogonType logonType)
        {
            if (IsSmartCardLoginType(logonType))
            {
                if (!HostUtilities.IsDomainMember())
                {
                    throw new ArgumentException("SmartCard logon type is only supported when joined to a domain");
                }

                throw new ArgumentException("A SmartCard logon type is specified");
            }

            // The import name must also be a member name of the model logon type.
            return EnumParser<Model.GatewayLogonType>.Parse(logonType.ToString());
        }

        private static bool IsSmartCardLoginType(ImportLogonType logonType)
        {
            // Any type whose name starts with "SmartCard" counts as smart card, including combined
            // names such as SmartCardDomain.
            return logonType.ToString().StartsWith("SmartCard");
        }

        private static Model.GatewayLogonType GetSmartCardLogonType(ImportLogonType logonType, out Model.GatewayLogonType fallbackImportLogonType)
        {
            if (!IsSmartCardLoginType(logonType))
            {
                throw new ArgumentException("Not a SmartCard logon type");
            }

            // The text after "SmartCard" names the fallback, e.g. SmartCardDomain falls back to
            // Domain and plain SmartCard to None.
            var remainder = logonType.ToString().Replace("SmartCard", string.Empty);
            if (string.IsNullOrEmpty(remainder))
            {
                fallbackImportLogonType = Model.GatewayLogonType.None;
            }
            else
            {
                fallbackImportLogonType = EnumParser<Model.GatewayLogonType>.Parse(remainder);
            }
            return Model.GatewayLogonType.SmartCard;
        }
    }
}
