/*
 * Provides the wizard's opening page. It takes no input, is always valid, and shows the
 * description text passed in by the controller.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class WizardPageGettingStartedViewModel : WizardPageViewModelBase
    {
        public WizardPageGettingStartedViewModel(string description)
        {
            Description = description;
        }

        public string Description { get; set; }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            // The page has no fields to check, so it never blocks moving on.
            IsValid = true;
        }

        public override string DisplayName { get { return Resources.WizardPageGettingStarted_DisplayName; } }

        public override string TitleText { get { return Resources.WizardPageGettingStarted_Title; } }

        public override string DescriptionText
        {
            get
            {
                return Description;
            }
        }
    }
}
