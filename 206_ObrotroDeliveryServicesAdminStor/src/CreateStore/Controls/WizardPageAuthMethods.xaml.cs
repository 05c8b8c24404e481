/*
 * Code-behind for the authentication-methods wizard page. The parameterless constructor passes a
 * fixed page identifier to the base class and loads the XAML. The view-model constructor runs it
 * first, so the visual tree exists before the view model receives this page's Dispatcher and
 * becomes the DataContext that the XAML bindings read.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Microsoft.Practices.Composite.Events;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageAuthMethods.xaml
    /// </summary>
    public partial class WizardPageAuthMethods
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageAuthMethods class.
        /// </summary>
        public WizardPageAuthMethods()
            : base("WizardPageAuthMethodsId")
        {
            InitializeComponent();
        }

        public WizardPageAuthMethods(WizardPageAuthMethodsViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }      
        #endregion
    }
}
