/*
 * Code-behind for a wizard page registered under PageId. The view-model constructor chains to the
 * parameterless one, so the XAML is loaded before DataContext is set.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

    /// <summary>
    /// Interaction logic for ExampleAdministratorUserPage.xaml 
    /// </summary>
    public partial class ExampleAdministratorUserPage : WizardPageBase
    {
        public const string PageId = "ExampleAdministratorUserPage";

        public ExampleAdministratorUserPage() : base(PageId)
        {
            InitializeComponent();
        }

        public ExampleAdministratorUserPage(ExampleAdministratorUserPageViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
        }
    }
}
