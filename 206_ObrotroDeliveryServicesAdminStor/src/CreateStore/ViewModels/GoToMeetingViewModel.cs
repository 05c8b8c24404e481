/*
 * Wizard page view model for the online product options: it is valid from construction, owns one
 * ObrotroOnlineViewModel for its bindings and exposes a command that opens a fixed web address.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class GoToMeetingViewModel : WizardPageViewModelBase
    {
        public GoToMeetingViewModel()
        {
            IsValid = true;
            ObrotroOnlineViewModel = new ObrotroOnlineViewModel();
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageObrotroOnline_DisplayName; }
        }

        public ObrotroOnlineViewModel ObrotroOnlineViewModel
        {
            get; private set;
        }

        public ICommand ShowGoToMeetingUrlCommand
        {
            // Returns a new command instance on each read; the command keeps no state.
            get { return new ShowGoToMeetingUrlCommand(); }
        }

        public override void OnShow()
        {
        }
    }
}
