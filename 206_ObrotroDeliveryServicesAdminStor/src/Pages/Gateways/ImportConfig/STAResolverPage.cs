/*
 * Wizard page for resolving STA entries. The view-model constructor hands the view model this
 * page's Dispatcher and then makes it the page's data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    /// <summary>
    /// Interaction logic for STAResolverPage.xaml
    /// </summary>
    public partial class STAResolverPage : Presentation.WizardDialog.WizardPageBase
    {
        /// <summary>
        /// Identifier passed to the wizard page base.
        /// </summary>
        public const string PageId = "STAResolverPage";

        public STAResolverPage()
            : base(PageId)
        {
            InitializeComponent();
        }

        public STAResolverPage(STAResolverViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
