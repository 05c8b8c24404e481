using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// The wizard's review page: the settings entered, in groups, before they are created.
    /// </summary>
    public abstract class ReviewSettingsViewModelBase : WizardPageViewModelBase
    {
        protected ReviewSettingsViewModelBase()
        {
            SummaryGroups = new ObservableCollection<SummaryGroupViewModel>();
        }

        public ObservableCollection<SummaryGroupViewModel> SummaryGroups { get; private set; }

        public override string DisplayName
        {
            get { return Resources.WizardPageReview_DefaultDisplayName; }
        }

        public override void OnShow()
        {
        }
    }

    /// <summary>
    /// A titled group of settings on the review or summary page.
    /// </summary>
    public class SummaryGroupViewModel
    {
        public SummaryGroupViewModel()
        {
            ReviewItems = new ObservableCollection<ReviewItem>();
        }

        public string Title { get; set; }

        public ObservableCollection<ReviewItem> ReviewItems { get; private set; }
    }

    /// <summary>
    /// One setting of a summary group.
    /// </summary>
    public class ReviewItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
