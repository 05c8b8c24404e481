/*
 * Fills the web receiver wizard's summary page with a single link bullet that opens the newly
 * created site. OnShow reads the created site's name and URL from the creating page's summary, so
 * it relies on creation having completed; before that, WebReceiverSiteSummary is null and reading
 * it fails.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels
{
    public class WebReceiverSummaryViewModel : SummaryViewModelBase
    {
        public WebReceiverSummaryViewModel(CreatingWebReceiverViewModel creatingsite)
        {
            CreatingWebReceiverViewModel = creatingsite;
            this.Mode = OperationMode.Full;
        }

        private OperationMode Mode { get; set; }

        private string StoreFriendlyName { get; set; }

        private string SiteUrl { get; set; }

        private CreatingWebReceiverViewModel CreatingWebReceiverViewModel { get; set; }


        public override void OnShow()
        {
            Logger.TraceInfo("WebReceiverSummaryViewModel.OnShow");

            StoreFriendlyName = CreatingWebReceiverViewModel.WebReceiverSiteSummary.IISSiteDetails.FriendlyName;
            SiteUrl = CreatingWebReceiverViewModel.WebReceiverSiteSummary.Url;

            PopulateViewModelData();
        }

        private void PopulateViewModelData()
        {
            // Cleared first, so showing the page again rebuilds the list instead of adding a
            // second link.
            BulletItems.Clear();
            Title = Resources.WizardPageSummary_Title;

            BulletItems.Add(new BulletItemViewModel(Resources.WizardPageSummary_TryOutTheSite, new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(_ =>
            {
                // SiteUrl is read when the command runs, so the link follows the URL captured by
                // the latest OnShow.
                BulletItemViewModel.NavigateToUrl(SiteUrl);
            }))
            {
                Description = string.Format(Resources.WizardPageSummary_SiteLink, SiteUrl)
            });
        }
    }
}
