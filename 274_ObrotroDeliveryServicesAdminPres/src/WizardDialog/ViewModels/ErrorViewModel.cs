using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// The wizard's error page: what went wrong; Back returns to the pages to correct it.
    /// </summary>
    public class ErrorViewModel : WizardPageViewModelBase
    {
        private string errorTitle = Resources.WizardPageError_An_error_occurred;
        private string errorDescription = Resources.WizardPageError_Review_event_log;

        public override string DisplayName
        {
            get { return Resources.WizardPageError_DefaultDisplayName; }
        }

        public string ErrorTitle
        {
            get { return errorTitle; }
            set
            {
                errorTitle = value;
                OnPropertyChanged("ErrorTitle");
            }
        }

        public string ErrorDescription
        {
            get { return errorDescription; }
            set
            {
                errorDescription = value;
                OnPropertyChanged("ErrorDescription");
            }
        }

        public override void OnShow()
        {
        }
    }
}
