/*
 * Code-behind for the delivery-controllers wizard page. Its identifier is a public constant passed
 * to the base class, so other code can refer to this page by the same value. The view-model
 * constructor chains to the parameterless one, then gives the view model this page's Dispatcher
 * and sets it as DataContext for the bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageDeliveryControllers.xaml
    /// </summary>
    public partial class WizardPageDeliveryControllers
    {
        public const string PageId = "StoreDeliveryControllersPage";

        /// <summary>
        /// Initializes a new instance of the WizardPageDeliveryControllers class.
        /// </summary>
        public WizardPageDeliveryControllers()
            : base(PageId)
        {
            InitializeComponent();
        }

        public WizardPageDeliveryControllers(WizardPageDeliveryControllersViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }

    }
}
