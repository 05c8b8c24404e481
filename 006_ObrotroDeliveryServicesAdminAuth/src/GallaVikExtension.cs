/*
 * Admin console extension for the authentication protocol whose feature class id is
 * GallaVikFeatureClassId. InitializeExtension resolves the event aggregator and one container-held
 * IGallaVikBL, then subscribes to gateway service changes, explicit gateway associations and
 * deployed-protocol changes. Gateway lists from those events go to the BL, which writes per-site
 * gateway settings and clears the password-required flag when a smart card gateway is present. The
 * last gateway list from a service change is cached so a later deployment can reapply it. The
 * extension also builds a site's context actions and warns when the protocol is enabled but no
 * gateways exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension
{
    /// <summary>
    /// Represents a binding of GallaVikExtension that is displayed by the Admin Console and collects Authentication
    /// Service specific configuration.
    /// </summary>
    [AdminConsoleExtension]
    public class GallaVikExtension : AuthenticationExtensionBase
    {
        #region constants

        public const string GallaVikProtocolChoice = "GallaVik";
        /// <summary>
        /// IsGallaVikProtocol compares this value with AuthenticationProtocol.FeatureClassId,
        /// ignoring case, and FeatureClassId returns it.
        /// </summary>
        public const string GallaVikFeatureClassId = "eb6311c8-3627-4df4-9b22-df66ebbbb492";

        #endregion

        #region fields

        /// <summary>
        /// Set only in InitializeExtension, so every event handler below depends on that method
        /// having run first.
        /// </summary>
        private IGallaVikBL gallaVikBL;
        /// <summary>
        /// This and the next four handler fields are replaced on each
        /// CreateAuthenticationContextActions call.
        /// </summary>
        private ManageDomains manageDomainsActionHandler;
        private StartCredentialWalletService startCredentialWalletHandler;
        private ConfigureDelegatedAuthentication configureDelegatedAuthenticationHandler;
        private AGPasswordOptions passwordOptionsHandler;
        private PasswordValidationAction passwordValidationHandler;

        #endregion

        #region properties

        public IEventAggregator EventAggregator { get; private set; }

        public override string FeatureClassId
        {
            get { return GallaVikFeatureClassId; }
        }

        #endregion

        #region methods for AuthenticationExtensionBase

        public override void InitializeExtension()
        {
            EventAggregator = IoC.Resolve<IEventAggregator>();

            // See which gateways are available to us and remember their settings for future reconfiguration
            IoC.RegisterType<IGallaVikBL, GallaVikBL>(new ContainerControlledLifetimeManager(), false);
            // ContainerControlledLifetimeManager makes the container hand back one shared
            // GallaVikBL instance, so settings remembered by the BL are seen by every later
            // resolve.
            gallaVikBL = IoC.Resolve<IGallaVikBL>();
            // The filter lets through only notifications whose ServiceName is "Gateways"; the
            // handler then runs on the publishing thread.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>()
                .Subscribe(OnGatewaysChanged, ThreadOption.PublisherThread, false, serviceArgs => serviceArgs.ServiceName == "Gateways");

            // When user explicitly chooses which gateways are to be associated with the site, change configuration of the site
            EventAggregator.GetEvent<GatewaysAssociationChangedEvent>()
                .Subscribe(OnGatewaysAssociationChanged);

            // React to change in deployed status of the extension
            EventAggregator.GetEvent<DeployedProtocolsChangedEvent>()
                .Subscribe(OnProtocolsChanged, false);
        }

        /// <summary>
        /// Retrieves the status messages to be displayed in the summary pane if the explicit authentication service is enabled in the subscribed store.
        /// </summary>
        /// <returns>The list of status messages to be displayed in the administration console if the explicit authentication service is enabled in the subscribed store.</returns>
        public override IList<StatusMessage> GetStatusMessages()
        {
            var statusMessages = new List<StatusMessage>();
            // With no site summary yet there is nothing to check, so no warning is shown.
            if (AuthenticationSiteSummary == null)
            {
                return statusMessages;
            }
            IList<AuthenticationProtocol> deployedProtocols = AuthenticationSiteSummary.Protocols;

            // It's possible at initialization time that the protocol is enabled, but there is no gateway associated
            if (IsGallaVikDeployed(deployedProtocols))
            {
                // Safe to call because IsGallaVikDeployed has just shown at least one match
                // exists.
                var protocol = deployedProtocols.First(IsGallaVikProtocol());
                // Only the first matching protocol's Enabled flag decides; a deployed but disabled
                // protocol gives no warning.
                if (protocol.Enabled)
                {
                    var roamingBL = GetRoamingBL();
                    // A roaming BL that cannot be resolved counts the same as zero gateways.
                    // Example: enabled protocol and GetGateways returns 0 items gives one
                    // AddGateways warning; returning 2 items gives an empty list.
                    if ((roamingBL == null) || (roamingBL.GetGateways(false).Count == 0))
                    {
                        statusMessages.Add(new StatusMessage
                        {
                            StatusType = StatusType.Warning,
                            Text = Properties.Resources.AddGateways
                        });
                    }
                }
            }

            return statusMessages;
        }

        public override IList<AuthenticationExtensionActionBase> CreateAuthenticationContextActions(AuthenticationSiteSummary authenticationSummary, List<StoreSiteSummary> storesUsingAuth)
        {
            Logger.TraceInfo("[GallaVikExtension::CreateAuthenticationContextActions]");
            // Each handler gets the same summary and store list, so all actions act on the site
            // passed in.
            manageDomainsActionHandler = new ManageDomains
                                             {
                                                 AuthenticationSiteSummary = authenticationSummary,
                                                 StoresUsingAuth = storesUsingAuth
                                             };
            startCredentialWalletHandler = new StartCredentialWalletService
                                               {
                                                   AuthenticationSiteSummary = authenticationSummary,
                                                   StoresUsingAuth = storesUsingAuth
                                               };
            configureDelegatedAuthenticationHandler = new ConfigureDelegatedAuthentication
                                                          {
                                                              AuthenticationSiteSummary = authenticationSummary,
                                                              StoresUsingAuth = storesUsingAuth
                                                          };

            //Existing Password Options (storefront) and Password validation
            passwordOptionsHandler = new AGPasswordOptions
            {
                AuthenticationSiteSummary = authenticationSummary,
                StoresUsingAuth = storesUsingAuth
            };
            passwordValidationHandler = new PasswordValidationAction
            {
                AuthenticationSiteSummary = authenticationSummary,
                StoresUsingAuth = storesUsingAuth,
            };
            // Clearing first stops repeated calls from stacking duplicate actions.
            Actions.Clear();

            var isDomainMember = IsDomainMember();
            // Domains, password options and password validation are always added, and the other
            // two are conditional, so the list holds three to five actions in this order.
            Actions.Add(manageDomainsActionHandler);
            if (startCredentialWalletHandler.IsValid)
            {
                Actions.Add(startCredentialWalletHandler);
            }
            if (isDomainMember)
            {
                Actions.Add(configureDelegatedAuthenticationHandler);
            }
            Actions.Add(passwordOptionsHandler);
            Actions.Add(passwordValidationHandler);
            return Actions;
        }

        #endregion

        /// <summary>
        /// Last list delivered by OnGatewaysChanged; it stays null until such an event arrives or
        /// when the payload is not a List&lt;ExtendedGatewayDTO&gt;. OnProtocolsChanged reads it.
        /// </summary>
        private List<ExtendedGatewayDTO> Gateways { get; set; }

        private static bool IsGallaVikDeployed(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            // A null protocol list counts as not deployed.
            return (deployedProtocols != null) && deployedProtocols.Any(IsGallaVikProtocol());
        }

        private static IRoamingBL GetRoamingBL()
        {
            try
            {
                // A resolve failure is logged and turned into null, so callers must test for null,
                // as GetStatusMessages does.
                return IoC.Resolve<IRoamingBL>();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning("Failed to find {0} implementation (ignoring): {1}", typeof (IRoamingBL).FullName, ex);
                return null;
            }
        }

        private void OnGatewaysChanged(ServiceChangedEventArgs args)
        {
            Logger.TraceInfo("[GallaVikExtension::OnGatewaysChanged]");
            // Cached before applying so that OnProtocolsChanged can push the same list again once
            // the protocol is deployed.
            Gateways = args.Payload as List<ExtendedGatewayDTO>;

            UpdateGateways(Gateways);
        }

        /// <summary>
        /// Scenario: When the user explicitly associates a set of gateways to an authentication point.
        /// </summary>
        private void OnGatewaysAssociationChanged(GatewaysAssociationChangedEventArgs args)
        {
            var gateways = args.Gateways;
            var summary = args.AuthSummary;
            // Null inputs throw, but an empty gateway list is valid and means removing every
            // gateway from the site.
            if (gateways == null)
            {
                throw new ArgumentNullException("Gateways");
            }
            if (summary == null)
            {
                throw new ArgumentNullException("AuthSummary");
            }

            Logger.TraceInfo("[GallaVikExtension::OnGatewaysAssociationChanged] For {0}", summary.IISSiteDetails.VirtualPath);
            // Only a non-empty association makes sure the protocol is deployed and enabled; an
            // empty one just writes the empty list and leaves deployment as it is.
            if (gateways.Count > 0)
            {
                Logger.TraceInfo("[GallaVikExtension::OnGatewaysAssociationChanged] Gateways {0}", string.Join(", ", gateways.Select(g => g.Name).ToArray()));
                // Done before writing gateways, so the site has the protocol in place when its
                // gateway settings change.
                AuthenticationProtocolHelper.EnsureIsDeployedAndEnabled(summary, FeatureClassId);

                gallaVikBL.UpdateGateways(summary.IISSiteDetails, gateways);
                EnableSSOForSmartCardAuth(summary.IISSiteDetails, gateways);
                return;
            }

            Logger.TraceInfo("[GallaVikExtension::OnGatewaysAssociationChanged] Removing any gateways");
            gallaVikBL.UpdateGateways(summary.IISSiteDetails, gateways);
        }

        private void EnableSSOForSmartCardAuth(IISSiteDetails authSiteDetails, IEnumerable<ExtendedGatewayDTO> gateways)
        {
            // The association event carries no DataModel, so the site's current one is read from
            // the BL.
            var dataModel = gallaVikBL.GetDataModel(authSiteDetails);
            EnableSSOForSmartCardAuth(authSiteDetails, gateways, dataModel);
        }

        private void EnableSSOForSmartCardAuth(IISSiteDetails authSiteDetails, IEnumerable<ExtendedGatewayDTO> gateways, DataModel dataModel)
        {
            // The flag is only ever turned off here, never back on, so removing a smart card
            // gateway later leaves password-required false.
            if (dataModel.PasswordRequired)
            {
                // Example: if one of three gateways has SmartCard logon, this is true and
                // password-required is cleared.
                var hasSmartCardGateway = gateways.Any(g => g.Logon == LogonType.SmartCard);

                // If a smartcard gateway is configured we need to enable SSO and disable PW Required
                if (hasSmartCardGateway)
                {
                    gallaVikBL.SetPasswordRequired(authSiteDetails, false);
                    // Keeps the passed model in step with what was written, so a summary from
                    // GetSummaries reflects the change.
                    dataModel.PasswordRequired = false;
                }
            }
        }

        private void OnProtocolsChanged(DeployedProtocolsChangedEventArgs eventArgs)
        {
            // Events whose new protocol list lacks this protocol are ignored.
            if (!IsGallaVikDeployed(eventArgs.Protocols))
                return;

            //protocol is deployed, so update gateways
            if (Gateways != null)
            {
                UpdateGateways(Gateways);
            }
        }

        private void UpdateGateways(List<ExtendedGatewayDTO> gateways)
        {
            // IDs of every gateway currently known; each site's list is filtered against them.
            var currentGatewayIds = gateways.Select(g => g.ID).ToList();
            var summaryList = gallaVikBL.GetSummaries();
            foreach (var summary in summaryList)
            {
                // Consider the intersection of all gateways, and the ones associated with 
                // this site to determine which gateways' config we need to change
                var gatewayIdsToUse = summary.GatewayIds.Where(currentGatewayIds.Contains);
                // Example: a site holds IDs A, B, C and the current gateways are A, C, D, so the
                // site gets A and C in the current list's order, and B is dropped.
                var gatewaysToUse = gateways.Where(g => gatewayIdsToUse.Contains(g.ID)).ToList();

                // A site with no surviving IDs is written an empty gateway list.
                gallaVikBL.UpdateGateways(summary.IisSiteDetails, gatewaysToUse);
                // The summary itself serves as the data model, so no extra BL read is needed per
                // site.
                EnableSSOForSmartCardAuth(summary.IisSiteDetails, gatewaysToUse, summary);
            }
        }

        #region public static methods

        public static Func<AuthenticationProtocol, bool> IsGallaVikProtocol()
        {
            // An ordinal case-insensitive match, so upper- and lower-case spellings of the id are
            // equal.
            return protocol => (String.Compare(GallaVikFeatureClassId, protocol.FeatureClassId,
                StringComparison.OrdinalIgnoreCase) == 0);
        }

        #endregion
    }
}
