/*
 * WPF wizard page for customizing the web receiver's appearance. The parameterless constructor
 * loads the XAML. The view-model overload gives the view model this page's Dispatcher, which
 * UpdateLogoLocation uses to marshal file-picker results, and binds it as DataContext.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CustomizeSite
{
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Page for configuring web receiver customization settings
    /// </summary>
    public partial class CustomizeSitePage : WizardPageBase
    {
        public CustomizeSitePage(): base("WebReceiverCustomizeAppearance")
        {
            InitializeComponent();
        }

        public CustomizeSitePage(CustomizeSitePageViewModel viewModel): this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
