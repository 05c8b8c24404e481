/*
 * Fills the final summary page of the gateway import wizard with one bullet. The bullet holds the
 * standard summary text, followed on a new line by a propagation note when the cluster has more
 * than one member.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
using Gateway = Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.Gateway;
using Obrotro.DeliveryServices.Admin.Stores.ImportGatewayConfig;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    class ImportGatewaySummaryViewModel : SummaryViewModelBase
    {
        private readonly ImportGatewayConfigViewModel overallViewModel;

        public ImportGatewaySummaryViewModel(ImportGatewayConfigViewModel viewModel)
        {
            this.overallViewModel = viewModel;
        }

        /// <summary>
        /// Checks cluster configuration to see if propagation will be necessary
        /// </summary>
        private Boolean ShowPropagationMessage
        {
            get
            {
                // The cluster business object is resolved from the IoC container on every read, so
                // OnShow reads this property once into a local.
                ClusterConfigurationBL clusterConfigurationBL = IoC.Resolve<ClusterConfigurationBL>();
                return (clusterConfigurationBL.GetClusterMembersCount() > 1);
            }
        }

        public override void OnShow()
        {
            // Clearing first means repeated calls leave a single bullet instead of accumulating
            // copies.
            BulletItems.Clear();
            var showPropagationMessage = ShowPropagationMessage;
            Title = Resources.GatewayImportConfig_SummaryTitle;

            // Add bullet point with propagation message if necessary

            var propagationMessage = showPropagationMessage ? String.Format("{0}", Resources.GatewayImportConfig_SummaryText_Propagate) : "";
            // Example: with three members the bullet is the summary text, a newline, then the
            // propagation text; with one member both extras are empty and only the summary text
            // remains.
            var extraSpace = showPropagationMessage ? "\n" : "";
            BulletItems.Add(new BulletItemViewModel(String.Format("{0}{1}{2}",
                Resources.GatewayImportConfig_SummaryText, extraSpace, propagationMessage)));
        }
    }
}
