using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.Controls
{
    /// <summary>
    /// View part of our wizard page responsible for site url
    /// </summary>
    public partial class WizardPageSiteUrl : WizardPageBase
    {
        public WizardPageSiteUrl() : base("WizardPageSiteUrlId")
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page ID passed to the base class identifies this page within the wizard.
        /// </summary>
        public WizardPageSiteUrl(SiteUrlViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
