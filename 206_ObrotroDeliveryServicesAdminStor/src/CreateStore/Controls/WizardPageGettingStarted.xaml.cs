/*
 * Code-behind for the getting-started wizard page. The parameterless constructor gives the base
 * class a fixed page identifier string and loads the XAML. The view-model overload runs that
 * first, then passes the view model the page's Dispatcher, which belongs to the thread that
 * created the page, and makes the view model the DataContext for bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Microsoft.Practices.Composite.Events;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageGettingStarted.xaml
    /// </summary>
    public partial class WizardPageGettingStarted
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageGettingStarted class.
        /// </summary>
        public WizardPageGettingStarted()
            : base("WizardPageGettingStartedId")
        {
            InitializeComponent();
        }

        public WizardPageGettingStarted(WizardPageGettingStartedViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }

        #endregion
    }
}
