using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// A wizard's summary page: the page a completed wizard goes to instead of finishing.
    /// </summary>
    public interface IWizardSummaryPage
    {
    }

    /// <summary>
    /// A placeholder page: it is listed in the steps pane but never shown.
    /// </summary>
    public class WizardPageDummy : WizardPageBase
    {
        public WizardPageDummy(string id)
            : base(id)
        {
        }
    }

    public class WizardPageReviewSettings : WizardPageBase
    {
        public WizardPageReviewSettings(ReviewSettingsViewModelBase viewModel)
            : base("WizardPageReviewSettings")
        {
            DataContext = viewModel;
        }
    }

    public class WizardPageCreating : WizardPageBase
    {
        public WizardPageCreating(CreatingViewModel viewModel)
            : base("WizardPageCreating")
        {
            DataContext = viewModel;
        }
    }

    public class WizardPageSummary : WizardPageBase, IWizardSummaryPage
    {
        public WizardPageSummary(SummaryViewModelBase viewModel)
            : base("WizardPageSummary")
        {
            DataContext = viewModel;
        }
    }

    public class WizardPageError : WizardPageBase
    {
        public WizardPageError(ErrorViewModel viewModel)
            : base("WizardPageError")
        {
            DataContext = viewModel;
        }
    }

    /// <summary>
    /// An entry of the wizard's steps pane.
    /// </summary>
    public class WizardPageStep
    {
        public WizardPageStep(Model.Wizard.IWizardViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public Model.Wizard.IWizardViewModel ViewModel { get; private set; }
    }
}
