using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms;

[assembly: CLSCompliant(false)]
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms
{
    #region SamlFormsLocalizer
    /// <summary>
    /// This class provide resource string values to other components of SAML forms authentication Extension
    /// </summary>
    public class SamlFormsLocalizer : Interfaces.IAuthenticationLocalizer
    {
        /// <summary>
        /// This method returns a resource string value of the resource string identified by the input key
        /// </summary>
        public string GetResource(string key, System.Globalization.CultureInfo cultureInfo)
        {
            // Returns null when no resource matches the key; a null culture makes the resource
            // manager use the current UI culture.
            return Properties.Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }
    #endregion

    #region SamlFormsFeature
    /// <summary>
    /// This class contains information about Saml FormsAuthentication Extension
    /// </summary>
    public static class SamlFormsFeature
    {
        /// <summary>
        /// This GUID represents a unique guid for Saml FormsAuthentication extension in the admin snapin framework.
        /// </summary>
        public const String FeatureId = "54176B65-16F4-42E0-820D-0A80C0D72FD7";

        /// <summary>
        /// This method identifies whether the authentication protocol collection contains the Saml FormsAuthentication object.
        /// </summary>
        /// <param name="deployedProtocols">This is the collection of all the Deployed Auth protocol.</param>
        /// <returns>True if the Saml FormsAuthentication module is deployed and otherwise returns False</returns>
        public static bool IsDeployed(IEnumerable<Authentication.Model.AuthenticationProtocol> deployedProtocols)
        {
            // A null collection counts as not deployed rather than throwing, and null entries are
            // skipped by IsSamlFormsProtocol.
            return (deployedProtocols != null && deployedProtocols.Any(IsSamlFormsProtocol));
        }

        /// <summary>
        /// Check if the authentication protocol collection has the Saml FormsAuthentication protocol info and enabled or not.
        /// </summary>
        /// <param name="deployedProtocols">Collection of protocols.</param>
        /// <returns>True if Saml FormsAuthentication protocol and Enabled</returns>
        public static bool IsDeployedAndEnabled(IEnumerable<Authentication.Model.AuthenticationProtocol> deployedProtocols)
        {
            // A null collection means nothing is deployed, so the protocol cannot be enabled.
            if (deployedProtocols == null)
            {
                return false;
            }

            // Only the first matching protocol is checked, so if several share the feature id only
            // the first one's Enabled flag counts.
            var customFormsProtocol = deployedProtocols.FirstOrDefault(IsSamlFormsProtocol);
            return customFormsProtocol != null && customFormsProtocol.Enabled;
        }

        /// <summary>
        /// This method identifies whether an authentication protocol contains the Saml FormsAuthentication object.
        /// </summary>
        /// <param name="protocol">This is the Deployed Auth protocol.</param>
        /// <returns>True when protocol is Saml FormsAuthentication protocol</returns>
        public static bool IsSamlFormsProtocol(Model.AuthenticationProtocol protocol)
        {
            // The id is compared ignoring case, so a lower-case FeatureClassId from configuration
            // still matches the upper-case constant.
            return protocol != null && FeatureId.Equals(protocol.FeatureClassId, StringComparison.OrdinalIgnoreCase);
        }
    }
    #endregion

    #region SamlFormsExtension
    /// <summary>
    /// This class is a core type of StoreFront ACC SAML authentication extension.
    /// It inherits from AuthenticationExtensionBase, providing actions to show SAML information and export certificates, and status messages.
    /// </summary>
    [Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions.AdminConsoleExtension]
    public class SamlFormsExtension : Interfaces.Abstractions.AuthenticationExtensionBase
    {
        /// <summary>
        /// This property represents the associated Event aggregator
        /// </summary>
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// This property represents the SAML forms authentication extension id
        /// </summary>
        public override string FeatureClassId
        {
            // Ties this extension to the same id that SamlFormsFeature uses to find the protocol
            // in a deployed list.
            get { return SamlFormsFeature.FeatureId; }
        }

        /// <summary>
        /// This method will be invoked by the hosting environment during this extension's initialization
        /// </summary>
        public override void InitializeExtension()
        {
            // Resolved here rather than in the constructor, so it stays null until the host has
            // run initialization.
            EventAggregator = Utils.IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
        }

        /// <summary>
        /// This method will be invoked by the hosting environment whenever a new authentication details view is activated in the Obrotro ACC console
        /// </summary>
        /// <returns>This method returns collection of actions corresponding to SAML authentication</returns>
        public override IList<Interfaces.Abstractions.AuthenticationExtensionActionBase> CreateAuthenticationContextActions(Authentication.Model.AuthenticationSiteSummary authenticationSummary, List<Stores.Model.StoreSiteSummary> storesUsingAuth)
        {
            Utils.Logging.Logger.TraceInfo("[SamlFormsExtension::CreateAuthenticationContextActions]");

            var authenticationBL = Utils.IoC.Resolve<Authentication.PowerShell.Interfaces.IAuthenticationBL>();
            // The service is looked up from the IIS site id and virtual path, so both actions work
            // on the authentication service of the site being shown.
            var authService =
                authenticationBL.GetAuthServiceObject(authenticationSummary.IISSiteDetails.Id, authenticationSummary.IISSiteDetails.VirtualPath);

            var showSamlInfoCommand = new Actions.ShowSamlInfoPageCommand(authService);
            var showExportCertCommand = new Actions.ShowExportCertsCommand(authService);
            // The shared Actions list is cleared first; without it each new view would add another
            // copy of both commands.
            Actions.Clear();
            Actions.Add(showSamlInfoCommand);
            Actions.Add(showExportCertCommand);

            return Actions;
        }

        /// <summary>
        /// This method will be invoked to get status messages, these periodically get refreshed by snapin.
        /// All the custom messages are shown in Summary pane status section. 
        /// </summary>
        public override IList<Utils.StatusMessage> GetStatusMessages()
        {
            var messages = new List<Utils.StatusMessage>();
            // The notice only applies when SAML forms is both deployed and enabled on the current
            // site.
            var customProtocolDeployed = SamlFormsFeature.IsDeployedAndEnabled(AuthenticationSiteSummary.Protocols);
            if (customProtocolDeployed)
            {
                // The match is by exact, case-sensitive display name, not by feature id; a
                // protocol with a null DisplayName would throw here.
                if (AuthenticationSiteSummary.Protocols.Any(x => x.DisplayName.Equals("CustomForms")))
                {
                    messages.Add(new Utils.StatusMessage
                    {
                        StatusType = Utils.StatusType.Information,
                        Text = Properties.Resources.SamlFormsExtensionCustomFormsInfoText

                    });
                }
            }

            // An empty list means no status message is shown.
            return messages;
        }
    }
    #endregion
}
