/*
 * Runs the create-site wizard for the current store and, if it finishes with OK, refreshes the
 * displayed sites using the new site's URL, read from the wizard's creating view model.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Res = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    /// <summary>
    /// Add Receiver Command
    /// </summary>
    public class AddWebReceiverCommand : CommandBase<WebReceiversViewModel>
    {
        #region Constructor

        public AddWebReceiverCommand(WebReceiversViewModel viewModel)
            : base(viewModel)
        { 
        }

        #endregion

        /// <summary>
        /// Always enabled: unlike edit and remove, adding does not read a selected site.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var wizardController = new CreateWebReceiverWizardController(this.ViewModel.StoreSummary);
            string title = Res.CreateSiteWizard_Title;
            DialogResult result = wizardController.ShowWizard("ReceiverForWeb", null, title);
            if (result == DialogResult.OK)
            {
                // Creating is cast to CreatingWebReceiverViewModel, so the wizard must have used
                // that view model; a cancelled wizard skips the refresh.
                this.ViewModel.UpdateDisplayedSites(((CreatingWebReceiverViewModel)wizardController.ViewModel.Creating).WebReceiverSiteSummary.Url);
            }
        }
    }
}
