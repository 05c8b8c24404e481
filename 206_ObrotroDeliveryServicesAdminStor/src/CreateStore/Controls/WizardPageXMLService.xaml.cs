/*
 * Code-behind for the XML service wizard page. The parameterless constructor loads the XAML under
 * a fixed page identifier. The overload taking a WizardPageXMLServiceViewModel runs it first, then
 * hands the view model this page's Dispatcher and sets it as the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageXMLService.xaml
    /// </summary>
    public partial class WizardPageXMLService
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageXMLService class.
        /// </summary>
        public WizardPageXMLService()
            : base("WizardPageXMLServiceId")
        {
            InitializeComponent();
        }

        public WizardPageXMLService(WizardPageXMLServiceViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }

        #endregion
    }
}
