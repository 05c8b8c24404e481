/*
 * Code-behind for the user-mapping step of the user-farm-mapping wizard. The view-model
 * constructor chains to the parameterless one, then supplies this page's dispatcher and binds the
 * view model.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserFarmMapping
{
    public partial class UserMappingPage : WizardPageBase
    {
        /// <summary>
        /// The page identifier given to the wizard base; it is public so code elsewhere can name
        /// this page.
        /// </summary>
        public const string PageId = "UserFarmMappingUserMappingPage";

        public UserMappingPage() : base(UserMappingPage.PageId)
        {
            InitializeComponent();
        }

        public UserMappingPage(UserMappingPageViewModel viewModel) : this()
        {
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;   
        }
    }
}
