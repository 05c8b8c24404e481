/*
 * The wizard page that hosts the Optimal HDX gateway view, registered under a fixed page id and
 * bound to its view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// Interaction logic for OptimalHDXPage.xaml
    /// </summary>
    public partial class OptimalHDXPage : WizardPageBase
    {

        public OptimalHDXPage()
            : base("OptimalHDXPageId")
        {
            InitializeComponent();
        }

        public OptimalHDXPage(OptimalHDXViewModel viewModel)
            : this()
        {
            // The view model gets the page's dispatcher before it becomes the data context.
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
