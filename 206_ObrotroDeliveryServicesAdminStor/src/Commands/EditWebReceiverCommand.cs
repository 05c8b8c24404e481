/*
 * Opens the property pages for the view model's selected site; the command is enabled only while a
 * site is selected, because Execute dereferences SelectedSite.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    public class EditWebReceiverCommand : CommandBase<WebReceiversViewModel>
    {
        public EditWebReceiverCommand(WebReceiversViewModel viewModel)
            : base(viewModel)
        { 
        }

        public override bool CanExecute(object parameter)
        {
            return (ViewModel.SelectedSite != null);
        }

        public override void Execute(object parameter)
        {
            // Passes no scope node and, through the shorter overload, an empty start page id.
            WebReceiversController.EditWebReceiverSite(null, ViewModel.StoreSummary, ViewModel.SelectedSite.SiteSummary);
        }
    }
}
