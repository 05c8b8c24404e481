/*
 * Code-behind for the wizard page where the store name is entered, bound to a
 * StoreServiceLocationViewModel. The parameterless constructor loads the XAML under a fixed page
 * identifier. The view-model overload chains to it, then gives the view model this page's
 * Dispatcher and sets the view model as the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageStoreName.xaml
    /// </summary>
    public partial class WizardPageStoreName
    {       
        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageStoreName class.
        /// </summary>
        public WizardPageStoreName()
            : base("WizardPageStoreNameId")
        {
            InitializeComponent();
        }

        public WizardPageStoreName(StoreServiceLocationViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
        #endregion
       
    }
}
