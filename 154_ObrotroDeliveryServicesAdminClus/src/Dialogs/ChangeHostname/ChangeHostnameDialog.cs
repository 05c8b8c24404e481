/*
 * Defines the code-behind for a hostname-change dialog: an OK/Cancel dialog bound to
 * ChangeHostnameViewModel, with no logic of its own beyond construction.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.ChangeHostname
{
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;

    public partial class ChangeHostnameDialog : MMCOkCancelDialog<ChangeHostnameViewModel>
    {
        /// <summary>
        /// Builds the controls from markup before setting up the view model, so the view model is
        /// set up after the visual tree exists.
        /// </summary>
        public ChangeHostnameDialog()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
