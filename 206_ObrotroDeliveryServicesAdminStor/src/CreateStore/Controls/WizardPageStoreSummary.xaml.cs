/*
 * Code-behind for the store-creation summary page, which implements IWizardSummaryPage and
 * registers with the base class under its public PageId constant. The view-model overload loads
 * the XAML through the parameterless constructor, then sets the given SummaryViewModelBase as the
 * DataContext; unlike the other pages here, it passes no Dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageStoreSummary.xaml
    /// </summary>
    public partial class WizardPageStoreSummary : IWizardSummaryPage
    {
        public const string PageId = "SummaryPage";

        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageStoreSummary class.
        /// </summary>
        public WizardPageStoreSummary()
            : base(PageId)
        {
            InitializeComponent();
        }

        public WizardPageStoreSummary(SummaryViewModelBase viewModel)
            : this()
        {
            DataContext = viewModel;
        }

        #endregion
    }
}
