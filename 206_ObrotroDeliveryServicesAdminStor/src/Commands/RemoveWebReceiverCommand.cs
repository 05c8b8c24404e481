/*
 * Asks the user to confirm removal of the selected web site and, on confirmation, tells the view
 * model to remove it. The prompt names the site by its URL, adds a detail line and a warning icon,
 * and uses a message box provider resolved from the IoC container on each run.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Properties = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    /// <summary>
    /// Command to remove a WebSiteSummary from the Collection of sites corresponding to a StoreServiceRecord
    /// </summary>
    public class RemoveWebReceiverCommand : CommandBase<WebReceiversViewModel>
    {
        #region Constructor

        public RemoveWebReceiverCommand(WebReceiversViewModel viewModel)
            : base(viewModel)
        { 
        }

        #endregion

        public override bool CanExecute(object parameter)
        {
            // Execute dereferences SelectedSite, so the command stays disabled until a site is
            // selected.
            return (ViewModel.SelectedSite != null);
        }

        public override void Execute(object parameter)
        {
            var site = (ViewModel.SelectedSite).SiteSummary;
            var message = string.Format(Properties.Resources.RemoveWebSiteViewModel_ReceiverNameText_Are_you_sure_you_want_to_remove_the_site, site.Url);
            var detailedMessage = Properties.Resources.RemoveWebSiteViewModel_ReceiverNameText_Users_will_no_longer_access_the_site;
            var messageBox = IoC.Resolve<IMessageBoxProvider>();
            var result = messageBox.Show(message, detailedMessage, Properties.Resources.RemoveWebSiteViewModel_TitleText, CustomMessageBoxButton.YesNo, Properties.Resources.RemoveWebSiteViewModel_OkButtonText, CustomMessageBoxIcon.Warning);
            // Only an OK result removes anything; RemoveSite takes no argument, so it acts on the
            // view model's own current selection.
            if (result == CustomMessageBoxResult.OK)
            {
                ViewModel.RemoveSite();
            }
        }
    }
}
