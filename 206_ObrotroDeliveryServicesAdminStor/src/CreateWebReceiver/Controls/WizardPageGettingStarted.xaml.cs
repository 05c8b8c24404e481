/*
 * Wizard page view for the getting-started step; the view-model constructor hands the page's
 * Dispatcher to the view model before binding it as DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.Controls
{
    public partial class WizardPageGettingStarted : WizardPageBase
    {
        public WizardPageGettingStarted()
            : base("WizardPageGettingStartedId")
        {
            InitializeComponent();
        }

        public WizardPageGettingStarted(WizardPageGettingStartedViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = this.Dispatcher;
            DataContext = viewModel;
        }
    }
}
