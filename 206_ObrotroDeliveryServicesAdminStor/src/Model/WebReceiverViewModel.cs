/*
 * Presents one web receiver site summary for display. It gets the authentication method display
 * names from WebReceiversController, shows resource text instead of the unset HTML5 version
 * placeholder, and creates a single command that puts the site URL on the clipboard.
 */
using System;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class WebReceiverViewModel : ServiceSummary<WebReceiverSiteSummary>, IWebReceiverViewModel
    {
        private ICommand copyCommand;

        public WebReceiverViewModel(WebReceiverSiteSummary receiverSiteSummary) : base(receiverSiteSummary)
        {
        }

        /// <summary>
        /// A version equal to this value is treated as not set.
        /// </summary>
        private const string UnsetVersion = "0.0.0.0";

        public string AuthenticationMethodDisplayNames
        {
            get
            {
                return WebReceiversController.GetSiteAuthenticationMethodDisplayNames(this.SiteSummary);
            }
        }

        public string HTML5Version
        {
            get
            {
                // The comparison is case-insensitive; any other value is shown as it stands.
                return this.SiteSummary.HTML5Version.Equals(UnsetVersion, StringComparison.OrdinalIgnoreCase) ?
                    Resources.StoreSummary_ReceiverForWebSite_HTML5Unset : this.SiteSummary.HTML5Version;
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same command
                // instance.
                return this.copyCommand ??
                    (this.copyCommand = new CopyCommand(this));
            }
        }

        WebReceiverSiteSummary IWebReceiverViewModel.SiteSummary
        {
            get
            {
                return this.SiteSummary;
            }
        }
    }

    public class CopyCommand : ICommand
    {
        public CopyCommand(WebReceiverViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

        private WebReceiverViewModel ViewModel { get; set; }

        public void Execute(object parameter)
        {
            // Puts the site URL on the system clipboard through WPF's Clipboard class.
            System.Windows.Clipboard.SetText(this.ViewModel.SiteSummary.Url);
        }

        public bool CanExecute(object parameter)
        {
            // Enabled whenever the view model has a site summary.
            return this.ViewModel.SiteSummary != null;
        }

        public event EventHandler CanExecuteChanged;
    }
}
