/*
 * Wizard page view for choosing the receiver experience, registered under its page id; the second
 * constructor runs InitializeComponent through the first, then binds the given view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SetReceiverExperience;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.Controls
{
    public partial class WizardPageReceiverExperience : WizardPageBase
    {
        public WizardPageReceiverExperience() : base("WizardPageReceiverExperienceId")
        {
            InitializeComponent();
        }

        public WizardPageReceiverExperience(SetReceiverExperienceViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
        }
    }
}
