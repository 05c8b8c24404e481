/*
 * Code-behind for the workspace control wizard page, registered under its page key and bound to
 * its view model.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.WorkspaceControl
{
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// Interaction logic for WorkspaceControlPage.xaml
    /// </summary>
    public partial class WorkspaceControlPage : WizardPageBase
    {
        public WorkspaceControlPage()
            : base("WebReceiverWorkspaceControl")
        {
            InitializeComponent();
        }

        public WorkspaceControlPage(WorkspaceControlViewModel viewModel)
            : this()
        {
            // Giving the view model this Dispatcher makes SetWebReceiver marshal summary updates
            // onto the page's thread.
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
