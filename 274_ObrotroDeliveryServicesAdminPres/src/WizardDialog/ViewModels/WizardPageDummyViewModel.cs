namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// The view model of a placeholder page (WizardPageDummy): only its name, listed in the steps pane.
    /// </summary>
    public class WizardPageDummyViewModel : WizardPageViewModelBase
    {
        private readonly string displayName;

        public WizardPageDummyViewModel(string displayName)
        {
            this.displayName = displayName;
        }

        public override string DisplayName
        {
            get { return displayName; }
        }

        public override void OnShow()
        {
        }
    }
}
