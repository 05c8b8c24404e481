using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// The wizard's creating page: OnShow starts the creation, which ends in RaiseCompleted or
    /// RaiseError. The wizard can't be cancelled or left backwards while it runs.
    /// </summary>
    public abstract class CreatingViewModel : WizardPageViewModelBase
    {
        private string progressText;

        protected CreatingViewModel()
        {
            progressText = Resources.WizardPageCreating_One_moment_please;
            CanCancel = false;
            CanGoBack = false;
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageCreating_DefaultDisplayName; }
        }

        public string ProgressText
        {
            get { return progressText; }
            set
            {
                progressText = value;
                OnPropertyChanged("ProgressText");
            }
        }

        /// <summary>
        /// What the creation made, for the pages after it.
        /// </summary>
        public object CreatedObject { get; protected set; }
    }
}
