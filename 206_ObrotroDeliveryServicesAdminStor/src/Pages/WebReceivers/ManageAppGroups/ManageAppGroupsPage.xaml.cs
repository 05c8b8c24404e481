using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// Interaction logic for ManageAppGroupsPage.xaml
    /// </summary>
    public partial class ManageAppGroupsPage : WizardPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManageAppGroupsPage"/> class.
        /// </summary>
        public ManageAppGroupsPage()
            : base("WebReceiverManageAppGroups")
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is given this page's Dispatcher before being bound, so it can post to the
        /// UI thread.
        /// </summary>
        public ManageAppGroupsPage(ManageAppGroupsPageViewModel pageViewModel) : this()
        {
            pageViewModel.Dispatcher = Dispatcher;
            DataContext = pageViewModel;
        }
    }
}
