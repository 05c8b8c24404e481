/*
 * Code-behind for the trusted app-shortcut URLs wizard page; it passes a page id to the wizard
 * base and binds a supplied view model after giving it the page dispatcher.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts
{
    public partial class ManageAppShortcutsPage : WizardPageBase
    {
        #region Constructors

        public ManageAppShortcutsPage() : base("WebReceiverWebsiteShortcutsPage")
        {
            InitializeComponent();
        }

        public ManageAppShortcutsPage(ManageAppShortcutsViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }

        #endregion
    }    
}
