/*
 * WPF wizard page for the category view setting. The parameterless constructor loads the XAML. The
 * view-model overload also hands the page's Dispatcher to the view model and makes the view model
 * the DataContext for bindings.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CategorySettings
{
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

    /// <summary>
    /// Category Settings configuration page
    /// </summary>
    public partial class CategorySettingsPage : WizardPageBase
    {
        public CategorySettingsPage()
            : base("WebReceiverCategorySettings")
        {
            this.InitializeComponent();
        }

        public CategorySettingsPage(CategorySettingsViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
