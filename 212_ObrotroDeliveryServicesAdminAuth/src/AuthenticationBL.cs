/*
 * Runs authentication-service administration as PowerShell commands. Each operation builds a
 * command object, runs it through a runner newly created from the inherited CommandRunnerFactory,
 * and reads its results back from the command's properties. Read paths fetch authentication
 * services and the package list, then match each service's protocol choices to packages by name to
 * build protocol lists. Write paths just run their command, except deployed-protocol updates,
 * which then publish an event through the event aggregator. App Controller token-validation URIs
 * are built here from farm settings before their command runs.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Extensions;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Wing.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    using Microsoft.Practices.Composite.Events;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.Model.Store;

    using FarmType = Obrotro.DeliveryServices.Admin.Wing.Model.FarmType;


    public class AuthenticationBL : PowerShellModule, IAuthenticationBL
    {
        /// <summary>
        /// Sets the module name and the relative .psm1 path that identify this PowerShell module to
        /// the PowerShellModule base.
        /// </summary>
        public AuthenticationBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed AuthenticationBL");
            Name = "AuthenticationModule";
            ModuleFile = @"Cmdlets\AuthenticationModule.psm1";
        }

        /// <summary>
        /// Runs one unfiltered service query and loads the package list once, then reuses that list
        /// for every summary rather than querying packages again per service.
        /// </summary>
        public IList<AuthenticationSiteSummary> GetSummaries()
        {
            Logger.TraceInfo("[AuthenticationBL::GetSummaries] Started.");
            var getAuthServices = new GetAuthServiceObjects();
            CommandRunnerFactory.Create().RunCommand(getAuthServices);
            var authenticationServices = getAuthServices.AuthenticationServices;
            var authenticationSummaries = authenticationServices.ToAuthenticationSummary().ToList();
            var authenticationPackages = GetAuthenticationPackages();

            foreach (var summary in authenticationSummaries)
            {
                // Pairs each summary with its service by site id and virtual path, ignoring case;
                // if nothing matches, authService is null and GetProtocols returns an empty list.
                var authService = authenticationServices.FirstOrDefault(service => service.SiteId == summary.IISSiteDetails.Id && service.VirtualPath.Equals(summary.IISSiteDetails.VirtualPath, StringComparison.InvariantCultureIgnoreCase));
                summary.Protocols = GetProtocols(authService, authenticationPackages).ToList();
            }

            Logger.TraceInfo("[AuthenticationBL::GetSummaries] Completed. Found {0} Auth(s).", authenticationSummaries.Count);
            return authenticationSummaries;
        }

        /// <summary>
        /// Returns null when no service exists at that site and path. If the conversion itself
        /// yields null, protocols are not looked up and null is returned.
        /// </summary>
        public AuthenticationSiteSummary GetSummary(long siteId, string virtualPath)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetSummary);
            var authService = GetAuthService(siteId, virtualPath);

            if (authService != null)
            {
                var authenticationSummary = authService.ToAuthenticationSummary();
                if (authenticationSummary != null)
                {
                    // No package list is passed here, so GetProtocols fetches packages itself.
                    authenticationSummary.Protocols = GetProtocols(authService).ToList();
                }

                return authenticationSummary;
            }
            return null;
        }

        public void CreateSite(CreateAuthenticationSiteInfo createAuthenticationSiteInfo)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_CreateSite_Creating_the_Authentication_Service);
            
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(new CreateAuthenticationServiceCommand(createAuthenticationSiteInfo));
        }

        public void RemoveService(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Properties.Resources.AuthenticationBL_RemoveService_Removing_the_Authentication_Service);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(new RemoveAuthenticationSeviceCommand(iisSiteDetails));
            
        }
       
        public IList<Package> GetPackages()
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetPackages);
            var getAuthenticationPackages = new GetAuthenticationPackages();
            CommandRunnerFactory.Create().RunCommand(getAuthenticationPackages);
            return getAuthenticationPackages.Packages;
        }
     

        public void UpdateProtocolsEnabled(IISSiteDetails iisSiteDetails, IList<string> protocolChoices, bool enabled)
        {
            var updateProtocols = new UpdateProtocolsEnabledCommand(iisSiteDetails, protocolChoices, enabled);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(updateProtocols);

          
        }

        /// <summary>
        /// The event is published only after the command has run, so it carries the Protocols value
        /// the command holds once it has run.
        /// </summary>
        public void UpdateDeployedProtocols(IISSiteDetails iisSiteDetails, IList<Package> updatedPackages)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_UpdateProtocolsDeployed);
            var updateProtocols = new UpdateProtocolsDeployedCommand(iisSiteDetails, updatedPackages);
            CommandRunnerFactory.Create().RunCommand(updateProtocols);
        

            // Any failure while resolving the aggregator or publishing is logged and swallowed, so
            // the protocol update that already ran is not reported as failing.
            try
            {
                var aggregator = IoC.Resolve<IEventAggregator>();
                var args = new DeployedProtocolsChangedEventArgs { AuthenticationSiteDetails = iisSiteDetails, Protocols = updateProtocols.Protocols };
                aggregator.GetEvent<DeployedProtocolsChangedEvent>().Publish(args);
            }
            catch (Exception e)
            {
                Logger.TraceError(string.Format(Properties.Resources.AuthenticationBL_Failed_to_get_event_aggregator_Format, e));
            }
        }

        public IList<AuthenticationProtocol> GetProtocols(IISSiteDetails iisSiteDetails)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetAuthProtocols);
            var authService = GetAuthService(iisSiteDetails.Id, iisSiteDetails.VirtualPath);
            return GetProtocols(authService);
        }

        /// <summary>
        /// The optional package list lets GetSummaries share one list across many services; a null
        /// service short-circuits to an empty list before any command runs.
        /// </summary>
        private IList<AuthenticationProtocol> GetProtocols(AuthenticationService authenticationService, List<AuthenticationPackage> authenticationPackages = null)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_GetAuthProtocols);
            if (authenticationService == null)
            {
                return new List<AuthenticationProtocol>();
            }
               
            if (authenticationPackages == null)
            {
                authenticationPackages = GetAuthenticationPackages();
            }
            

            var protocolChoices = new List<AuthenticationProtocolChoice>();
                
            // Collect the protocol choices
            var authServiceObject = new GetAuthServiceProtocol(authenticationService);
            
            CommandRunnerFactory.Create().RunCommand(authServiceObject);
            
            // A null ProtocolChoices result leaves protocolChoices empty, so an empty protocol
            // list is returned.
            if (authServiceObject.ProtocolChoices != null)
            {
                protocolChoices = authServiceObject.ProtocolChoices.ToList();
            }
            

            //Collect package information from AuthenticationService
            var collectedPackages = new List<AuthenticationPackage>();
            foreach (var protocolChoice in protocolChoices)
            {
                // Choices are matched to packages by the package's ProtocolChoice name, ignoring
                // case.
                var matchingAuthPackage = authenticationPackages.FirstOrDefault(pkg => pkg.ProtocolChoice.Equals(protocolChoice.Name, StringComparison.InvariantCultureIgnoreCase));
                if (matchingAuthPackage != null)
                {
                    // Sets IsSelected on the package object taken from authenticationPackages, so
                    // a list shared across summaries carries the value from the last service that
                    // had this protocol choice.
                    matchingAuthPackage.IsSelected = protocolChoice.Enabled;
                }

                collectedPackages.Add(matchingAuthPackage);
            }
            Logger.TraceInfo("GetProtocols: Found {0} protocols package.", collectedPackages.Count);
            return collectedPackages.ToAuthenticationProtocol();
        }
        
        /// <summary>
        /// Reads the site's current protocols, then marks the full package list with them through
        /// the overload below.
        /// </summary>
        public IList<Package> GetUpdatedPackages(IISSiteDetails iisSiteDetails)
        {
            var updatedAuthenticationProtocols = GetProtocols(iisSiteDetails);
            return GetUpdatedPackages(updatedAuthenticationProtocols);
        }
        
        private List<AuthenticationPackage> GetAuthenticationPackages()
        {
            // A null package result becomes an empty list; packages that are not
            // AuthenticationPackage are dropped.
            var packages = GetPackages();
            if (packages == null)
            {
                return new List<AuthenticationPackage>();
            }
            return packages.OfType<AuthenticationPackage>().ToList();
        }

        public IList<Package> GetUpdatedPackages(IList<AuthenticationProtocol> protocols)
        {
            // Copies the package list into a new List, but the package objects in it are the ones
            // GetPackages returned, and the flags below are set on them.
            var updatedAuthenticationPackages = new List<Package>(GetPackages());

            if (protocols == null)
            {
                // With null protocols the copy is returned with its flags untouched.
                return updatedAuthenticationPackages;
            }
            foreach (var authPackage in updatedAuthenticationPackages.OfType<AuthenticationPackage>())
            {
                // Matches by FeatureClassId. For example, a package whose id appears in protocols
                // with Enabled false ends with IsSelected true and IsEnabled false; an id absent
                // from protocols gives both false. Packages that are not AuthenticationPackage
                // pass through unchanged.
                var ap = protocols.FirstOrDefault(p => p.FeatureClassId == authPackage.FeatureClassId);
                authPackage.IsSelected = ap != null;
                authPackage.IsEnabled = ap != null && ap.Enabled;
            }

            return updatedAuthenticationPackages;
        }

        public void UpdateTokenValidationServicesForAppController(IISSiteDetails iisSiteDetails, IList<Farmset> farmsets)
        {
            // Flattens the farms of all farmsets and keeps only App Controller farms; null
            // farmsets give an empty sequence, so the command below still runs, with an empty URI
            // list.
            var appControllerFarms = farmsets != null ? farmsets.SelectMany(farmset => farmset.Farms, (farmset, farm) => new { farmset, farm })
                                                              .Where(p => p.farm.FarmType == FarmType.AppController)
                                                              .Select(p => p.farm)
                                                     : new List<FarmSettings>();

            // Log which farms use SSL (SSL-Relay is not supported for these URIs).
            foreach (var farmSetting in appControllerFarms.Where(FarmUsesSsl()))
            {
                // SSL farms are only logged here; the complementary filter below leaves them out
                // of the URI list.
                Logger.TraceWarning(string.Format(Properties.Resources.AuthenticationBL_AppControllerFarmDoesnotSupportSSLRelay, farmSetting.FarmName));
            }

            var appControllerUris = new List<Uri>();

            // Form the well-known URIs
            foreach (var farm in appControllerFarms.Where(FarmDoesNotUseSsl()))
            {
                var scheme = string.Format("{0}{1}", (farm.TransportType == XmlServiceTransport.HTTPS ? Uri.UriSchemeHttps : Uri.UriSchemeHttp), Uri.SchemeDelimiter);
                // The lambda below captures this copy rather than the loop variable.
                var tmpFarm = farm;
                appControllerUris.AddRange(farm.Servers.Select(server => new Uri(string.Format("{0}{1}:{2}", scheme, server, tmpFarm.Port))));
            }

            // Distinct drops repeats, such as the same server and port listed by more than one
            // farm.
            var updateTokenValidationServices = new UpdateTokenValidationServicesForAppControllerCommand(iisSiteDetails, appControllerUris.Distinct().ToList());
            CommandRunnerFactory.Create().RunCommand(updateTokenValidationServices);
        }

        public void RemoveRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_RemoveRelyingPartyCertificate);
            
            var commandRunner = CommandRunnerFactory.Create();
            var removeCertCommand = new RemoveAuthenticationRelyingPartyCertificate(iisSiteDetails, relyingPartyId, certificateId);
            commandRunner.RunCommand(removeCertCommand);
           
        }

        private AuthenticationService GetAuthService(long siteId, string virtualPath)
        {
            Logger.TraceInfo("AuthenticationBL: Gettting AuthService object for [SiteId: {0}] [VirtualPath: {1}]", siteId, virtualPath);
            var getAuthService = new GetAuthServiceObjects(siteId, virtualPath);
            var commandRunner = CommandRunnerFactory.Create();
            commandRunner.RunCommand(getAuthService);
            // SingleOrDefault returns null when no service matches and throws
            // InvalidOperationException if the filtered query returns more than one.
            return getAuthService.AuthenticationServices.SingleOrDefault();
        }

        private static Func<AuthenticationProtocol, bool> IsProtocolFeatureClass(AuthenticationPackage authPackage)
        {
            return p => p.FeatureClassId == authPackage.FeatureClassId;
        }

        /// <summary>
        /// This and FarmUsesSsl are exact complements, so each App Controller farm is either warned
        /// about or turned into URIs, never both.
        /// </summary>
        private static Func<FarmSettings, bool> FarmDoesNotUseSsl()
        {
            return farm => !(farm.TransportType == XmlServiceTransport.SSL);
        }

        private static Func<FarmSettings, bool> FarmUsesSsl()
        {
            return farmSetting => farmSetting.TransportType == XmlServiceTransport.SSL;
        }

        /// <summary>
        /// Public entry point to the same single-service lookup used internally, with the same null
        /// and multiple-match behaviour.
        /// </summary>
        public AuthenticationService GetAuthServiceObject(long siteId, string virtualPath)
        {
            return GetAuthService(siteId, virtualPath);
        }

        public void InstallXMLServiceAuth(AuthenticationService authService, Farms farm)
        {
            Logger.TraceInfo("Installing XML Service Auth");
            var installXmlServiceCommand = new InstallXmlServiceAuthentication(authService, farm);
            CommandRunnerFactory.Create().RunCommand(installXmlServiceCommand);
        }

        public void ExportSAMLEncryptionCertificate(AuthenticationService authService, string filePath)
        {
            Logger.TraceInfo("AuthenticationBL: Exporting SAML Encryption Certificate");
            var exportSAMLEncryptionCertificateCommand = new ExportSAMLEncryptionCertificate(authService, filePath);
            CommandRunnerFactory.Create().RunCommand(exportSAMLEncryptionCertificateCommand);
        }

        public void ExportSAMLSigningCertificate(AuthenticationService authService, string filePath)
        {
            Logger.TraceInfo("AuthenticationBL: Exporting SAML Encryption Certificate");
            var exportSAMLSigningCertificateCommand = new ExportSAMLSigningCertificate(authService, filePath);
            CommandRunnerFactory.Create().RunCommand(exportSAMLSigningCertificateCommand);
        }

        
    }
}
