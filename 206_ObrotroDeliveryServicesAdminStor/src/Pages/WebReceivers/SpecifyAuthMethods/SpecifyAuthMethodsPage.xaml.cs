namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SpecifyAuthMethods
{
    using System.Windows;
    using System.Windows.Controls;
    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// Interaction logic for SpecifyAuthMethodsPage.xaml
    /// </summary>
    public partial class SpecifyAuthMethodsPage : Presentation.WizardDialog.WizardPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpecifyAuthMethodsPage"/> class. 
        /// </summary>
        public SpecifyAuthMethodsPage()
            : base("WebReceiverAuthenticationMethodsPage")
        {
            InitializeComponent();
        }

        public SpecifyAuthMethodsPage(SpecifyAuthMethodsViewModel viewModel)
            : this()
        {
            // The view model receives this page's dispatcher before DataContext is set, so work
            // sent through that dispatcher runs on this page's UI thread.
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
