/*
 * Summary page view for the web receiver wizard, registered under the fixed id in PageId and
 * marked as the wizard's summary page through IWizardSummaryPage; the view-model constructor binds
 * any SummaryViewModelBase as DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageWebReceiverSummary.xaml
    /// </summary>
    public partial class WizardPageWebReceiverSummary : WizardPageBase, IWizardSummaryPage
    {
        public const string PageId = "SummaryPage";

        public WizardPageWebReceiverSummary() : base(PageId)
        {
            InitializeComponent();
        }

        public WizardPageWebReceiverSummary(SummaryViewModelBase viewModel) : this()
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
