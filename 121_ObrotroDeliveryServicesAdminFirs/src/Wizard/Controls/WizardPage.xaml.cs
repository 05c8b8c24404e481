/*
 * Wizard page view that registers under the fixed id "FirstTimeUsePage" and takes its view model
 * as DataContext.
 */
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Controls
{
    /// <summary>
    /// Interaction logic for WizardPage.xaml
    /// </summary>
    public partial class WizardPage
    {
        public const string PageId = "FirstTimeUsePage";

        public WizardPage()
            : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent before the DataContext is assigned.
        /// </summary>
        public WizardPage(FTUWizardPageViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
