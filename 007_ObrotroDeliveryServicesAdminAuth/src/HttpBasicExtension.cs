/*
 * Admin console authentication extension for HTTP Basic that offers no context actions and warns
 * when the protocol is on but its Windows server role is missing. On initialization it resolves an
 * event aggregator from the IoC container. Both checks in GetStatusMessages go through
 * HttpBasicFeature: first the site's protocol list, then the installed Windows features.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension
{
    [AdminConsoleExtension]
    public class HttpBasicExtension : AuthenticationExtensionBase
    {
        #region Fields

        /// <summary>
        /// Same value as HttpBasicFeature.FeatureId, which is what protocol matching compares
        /// against, so the two constants must stay equal.
        /// </summary>
        public const string HttpBasicFeatureId = "c54191a8-7c7f-4655-80a2-bc2057d11e7e";

        #endregion Fields

        #region Properties

        public IEventAggregator EventAggregator { get; private set; }

        public override string FeatureClassId { get { return HttpBasicFeatureId; } }


        #endregion Properties

        #region Public Methods

        public override void InitializeExtension()
        {
            // EventAggregator stays null until this runs.
            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        public override IList<AuthenticationExtensionActionBase> CreateAuthenticationContextActions(AuthenticationSiteSummary authenticationSummary,
            List<StoreSiteSummary> storesUsingAuth)
        {
            Logger.TraceInfo("[HttpBasicExtension::CreateAuthenticationContextActions]");
            //Currently no actions are Available
            Actions.Clear();
            return Actions;
        }

        public override IList<StatusMessage> GetStatusMessages()
        {
            var messages = new List<StatusMessage>();
            var httpBasicProtocol = AuthenticationSiteSummary.Protocols;
            // A null protocol list or a present but disabled HTTP Basic protocol skips the role
            // check and yields no messages.
            if (HttpBasicFeature.IsDeployedAndEnabled(httpBasicProtocol))
            {
                // This queries the Windows feature service on every call.
                if (!HttpBasicFeature.IsServerRoleEnabled())
                {
                    messages.Add(new StatusMessage
                    {
                        StatusType = StatusType.Warning,
                        Text = Resources.WindowsServerRoleNotDeployed
                    });
                }
            }
            // An empty list means there is nothing to warn about.
            return messages;
        }

        #endregion Public Methods
    }
}
