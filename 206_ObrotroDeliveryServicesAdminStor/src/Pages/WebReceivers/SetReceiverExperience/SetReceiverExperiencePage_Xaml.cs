/*
 * Code-behind for the receiver experience wizard page, plus the option type that the page's view
 * model lists as choices.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SetReceiverExperience
{
    public partial class SetReceiverExperiencePage : WizardPageBase
    {
        public SetReceiverExperiencePage()
            : base("WebReceiverSetReceiverExperiencePage")
        {
            InitializeComponent();
        }

        public SetReceiverExperiencePage(SetReceiverExperienceViewModel viewModel)
            : this()
        {
            // Handing over the page's Dispatcher lets the view model's SetSiteSummaries run its
            // updates on this page's thread.
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }
    }

    /// <summary>
    /// One selectable experience, pairing display text with its ReceiverExperience value.
    /// </summary>
    public class ReceiverExperienceOption
    {
        public string Caption { get; set; }

        public string InfoText { get; set; }

        public Admin.WebReceiver.Model.ReceiverExperience RepresentsExperience { get; set; }
    }
}
