using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// The wizard's summary page: what was created, and bullet items for the next steps.
    /// </summary>
    public abstract class SummaryViewModelBase : WizardPageViewModelBase
    {
        private string title;
        private string description;

        protected SummaryViewModelBase()
        {
            SummaryGroups = new ObservableCollection<SummaryGroupViewModel>();
            BulletItems = new ObservableCollection<BulletItemViewModel>();
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageSummary_DefaultDisplayName; }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public string FriendlyName { get; set; }

        public string Url { get; set; }

        public ObservableCollection<SummaryGroupViewModel> SummaryGroups { get; private set; }

        public ObservableCollection<BulletItemViewModel> BulletItems { get; private set; }
    }
}
