/*
 * Code-behind for the XenApp services wizard page. The parameterless constructor loads the XAML
 * under a fixed page identifier. The overload taking a WizardPageXenAppServicesViewModel runs it
 * first, then passes this page's Dispatcher to the view model and makes it the DataContext for the
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageXenAppServices.xaml
    /// </summary>
    public partial class WizardPageXenAppServices
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageXenAppServices class.
        /// </summary>
        public WizardPageXenAppServices()
            : base("WizardPageXenAppServicesId")
        {
            InitializeComponent();
        }

        public WizardPageXenAppServices(WizardPageXenAppServicesViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }

        #endregion
    }
}
