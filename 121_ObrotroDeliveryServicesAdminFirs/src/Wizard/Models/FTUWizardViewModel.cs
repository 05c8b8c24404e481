/*
 * Exposes the wizard's page view model through the base class's keyed view-model store, under the
 * key "PageViewModel".
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;


namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models
{
    public class FTUWizardViewModel : WizardViewModelBase
    {
        public FTUWizardPageViewModel PageViewModel
        {
            get
            {
                return this.GetViewModel<FTUWizardPageViewModel>("PageViewModel");
            }

            set
            {
                this.SetViewModel("PageViewModel", value);
            }
        }
    }
}
