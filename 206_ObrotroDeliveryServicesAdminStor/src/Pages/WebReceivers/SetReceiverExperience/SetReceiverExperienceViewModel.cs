/*
 * Drives a wizard page where the Modern or Classic receiver experience is chosen for a web
 * receiver site. SetSiteSummaries supplies the store and web receiver summaries. OnSetWebReceiver
 * then preselects the option matching the site's WebsiteType and records whether the store's
 * X1NativeEndpointSite is this site. SaveChanges writes the choice and clears that store setting
 * when Classic is chosen for the same site.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SetReceiverExperience
{
    public class SetReceiverExperienceViewModel : WebReceiverPageViewModelBase
    {
        public SetReceiverExperienceViewModel()
        {
            // The two options appear in this order, Modern first and then Classic.
            // OnSetWebReceiver picks between them by RepresentsExperience.
            ReceiverExperienceOptions = new List<ReceiverExperienceOption> 
            { 
                new ReceiverExperienceOption
                {
                    Caption = Resources.SetReceiverExperience_ReceiverForWebExperience_Caption,
                    InfoText = Resources.SetReceiverExperience_ReceiverForWebExperience_InfoText,
                    RepresentsExperience = ReceiverExperience.Modern
                },
                new ReceiverExperienceOption
                {
                    Caption = Resources.SetReceiverExperience_ClassicExperience_Caption,
                    InfoText = Resources.SetReceiverExperience_ClassicExperience_InfoText,
                    RepresentsExperience = ReceiverExperience.Classic
                }
            };
        }

        private StoreSiteSummary StoreSiteSummary { get; set; }

        /// <summary>
        /// When the page has handed over a Dispatcher, the update runs synchronously through that
        /// dispatcher. Otherwise it runs on the caller's thread.
        /// </summary>
        public void SetSiteSummaries(StoreSiteSummary storeSiteSummary, WebReceiverSiteSummary webReceiverSummary)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(() => this.SetSiteSummariesImpl(storeSiteSummary, webReceiverSummary));
            }
            else
            {
                this.SetSiteSummariesImpl(storeSiteSummary, webReceiverSummary);
            }
        }

        private void SetSiteSummariesImpl(StoreSiteSummary storeSiteSummary, WebReceiverSiteSummary webReceiverSummary)
        {
            this.StoreSiteSummary = storeSiteSummary;
            // A null web receiver summary only records the store summary and leaves the current
            // web receiver and selection untouched.
            if (webReceiverSummary != null)
            {
                this.SetWebReceiver(webReceiverSummary);
            }
        }

        private ReceiverExperienceOption selectedExperience = default(ReceiverExperienceOption);
        public ReceiverExperienceOption SelectedExperience
        {
            get
            {
                return this.selectedExperience;
            }

            set
            {
                this.selectedExperience = value;
                this.OnPropertyChanged("SelectedExperience");
                // HasWarningMessage is computed from SelectedExperience, so bindings are told to
                // re-read it whenever the selection changes.
                this.OnPropertyChanged("HasWarningMessage");
            }
        }

        public List<ReceiverExperienceOption> ReceiverExperienceOptions { get; private set; }

        public override string DisplayName
        {
            get
            {
                return Resources.SetReceiverExperience_PageName;
            }
        }

        public override string TitleText
        {
            get
            {
                return Resources.SetReceiverExperience_TitleText;
            }
        }

        private bool isProvidingUnifiedExperience = false;

        public bool HasWarningMessage
        {
            // A warning shows only when this site is the store's X1NativeEndpointSite and Classic
            // is selected, which is the case that SaveChanges clears.
            get { return this.isProvidingUnifiedExperience && this.SelectedExperience.RepresentsExperience == ReceiverExperience.Classic; }
        }

        public override void OnShow()
        {
            Logger.TraceInfo("SetReceiverExperienceViewModel.OnShow");
        }

        public override void UpdateIsValidFlags()
        {
            // Either option is an acceptable choice, so this page always reports itself valid.
            this.IsValid = true;
        }

        public override void SaveChanges()
        {
            this.SaveChanges(this.WebReceiverSiteSummary);
        }

        public void SaveChanges(WebReceiverSiteSummary siteSummary)
        {
            ReceiverExperience selectedExperienceConst = this.SelectedExperience.RepresentsExperience;
            // The choice is written through WebReceiversBL before the in-memory summary is
            // updated, so if the write throws, the summary keeps its old WebsiteType.
            WebReceiversBL.SetWebsiteType(siteSummary.IISSiteDetails, selectedExperienceConst);
            siteSummary.WebsiteType = selectedExperienceConst;
            // For example, choosing Classic for a site at virtual path "/Web" while the store's
            // X1NativeEndpointSite is "/Web" sets that store setting to null.
            if (selectedExperienceConst == ReceiverExperience.Classic && this.StoreSiteSummary.X1NativeEndpointSite == siteSummary.IISSiteDetails.VirtualPath)
            {
                this.StoreSiteSummary.X1NativeEndpointSite = null;
            }
        }

        protected override void OnSetWebReceiver()
        {
            // Preselects the option whose RepresentsExperience equals the site's current
            // WebsiteType.
            this.SelectedExperience = this.ReceiverExperienceOptions.FirstOrDefault(x => x.RepresentsExperience == this.WebReceiverSiteSummary.WebsiteType);
            this.isProvidingUnifiedExperience = this.StoreSiteSummary.X1NativeEndpointSite == this.WebReceiverSiteSummary.IISSiteDetails.VirtualPath;
        }
    }
}
