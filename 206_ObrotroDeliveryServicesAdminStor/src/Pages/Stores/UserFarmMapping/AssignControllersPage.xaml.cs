/*
 * Code-behind for the user-farm-mapping wizard step that assigns controllers. The view-model
 * constructor builds the XAML through the parameterless one, then gives the view model this page's
 * dispatcher and binds it as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserFarmMapping
{
    /// <summary>
    /// Interaction logic for AssignControllersPage.xaml
    /// </summary>
    public partial class AssignControllersPage : WizardPageBase
    {
        /// <summary>
        /// The identifier passed to the wizard base; it is public so code outside this class can
        /// refer to the page by id.
        /// </summary>
        public const string PageId = "UserFarmMappingAssignControllersPage";

        public AssignControllersPage() : base(AssignControllersPage.PageId)
        {
            InitializeComponent();
        }

        public AssignControllersPage(AssignControllersPageViewModel viewModel) : this ()
        {
            viewModel.Dispatcher = this.Dispatcher; 
            this.DataContext = viewModel;
        }

    }
}
