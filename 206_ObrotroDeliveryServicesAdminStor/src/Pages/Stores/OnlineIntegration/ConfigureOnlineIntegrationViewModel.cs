/*
 * Lets the wizard edit which online applications a store includes and the delivery option they
 * share. The editing state lives in a nested ObrotroOnlineViewModel, and its property changes are
 * raised again from this view model. SetStore runs on the page's dispatcher when one is set and
 * copies the store's GoToMeeting, GoToTraining and GoToWebinar settings into the nested view
 * model. SaveChanges builds fresh options from it, sends them to the store business layer and
 * stores them back on the summary.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OnlineIntegration
{
    public class ConfigureOnlineIntegrationViewModel : WizardPageViewModelBase
    {

        public ConfigureOnlineIntegrationViewModel()
        {
            this.StoresBL = IoC.Resolve<IStoresBL>();
            this.ObrotroOnlineViewModel = new ObrotroOnlineViewModel();

            // Raising the change again under the same name lets bindings made against this view
            // model also react to changes made inside the nested one.
            this.ObrotroOnlineViewModel.PropertyChanged += (sender, e) =>
            {
                this.OnPropertyChanged(e.PropertyName);
            };
        }

        public ObrotroOnlineViewModel ObrotroOnlineViewModel { get; set; }

        private StoreSiteSummary StoreSummary { get; set; }
        private IStoresBL StoresBL { get; set; }

        public void SetStore(StoreSiteSummary storeSummary)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.SetStoreImpl(storeSummary);
                }));
            }
            else
            {
                this.SetStoreImpl(storeSummary);
            }
        }

        /// <summary>
        /// There is no null check here: the summary and its GenericApplicationsOptions must both be
        /// non-null.
        /// </summary>
        private void SetStoreImpl(StoreSiteSummary storeSummary)
        {
            this.StoreSummary = storeSummary;

            this.ObrotroOnlineViewModel.IncludeGoToMeeting = this.StoreSummary.GenericApplicationsOptions.GoToMeeting.Enabled;
            this.ObrotroOnlineViewModel.IncludeGoToTraining = this.StoreSummary.GenericApplicationsOptions.GoToTraining.Enabled;
            this.ObrotroOnlineViewModel.IncludeGoToWebinar = this.StoreSummary.GenericApplicationsOptions.GoToWebinar.Enabled;

            // Only GoToMeeting's delivery option is read, because the three applications are
            // edited with one shared option.
            this.ObrotroOnlineViewModel.Option = this.StoreSummary.GenericApplicationsOptions.GoToMeeting.DeliveryOption;
        }

        public override void OnShow()
        {

        }

        public override string DisplayName
        {
            get { return Properties.Resources.ConfigureOnlineIntegration_Page_DisplayName; }
        }

        public override string TitleText
        {
            get { return Properties.Resources.ConfigureOnlineIntegration_Page_TitleText; }
        }

        public override void UpdateIsValidFlags()
        {
            this.IsValid = true;
        }

        /// <summary>
        /// Writes every time it runs, without comparing against the loaded settings.
        /// </summary>
        public override void SaveChanges()
        {
            Logger.TraceInfo("ConfigureOnlineIntegrationViewModel.SaveChanges");
            // Each application gets its own include flag but the same Option. For example, with
            // meeting included and webinar not, both still carry the one selected delivery option.
            var newApplicationsOptions = new GenericApplicationsOptions() {
                GoToMeeting = GetGoToMeetingOption(),
                GoToTraining = GetGoToTrainingOption(),
                GoToWebinar = GetGoToWebinarOption()
            };

            this.StoresBL.UpdateGenericApplications(this.StoreSummary.IISSiteDetails, newApplicationsOptions);
            // The options are replaced after the business-layer call, so the summary changes only
            // if that call returns.
            this.StoreSummary.GenericApplicationsOptions = newApplicationsOptions;
        }

        /// <summary>
        /// Each helper builds a new GenericApplicationOptions rather than editing the summary's
        /// existing one, so the summary keeps the loaded values until SaveChanges reaches its final
        /// assignment.
        /// </summary>
        private GenericApplicationOptions GetGoToMeetingOption()
        {
            return new GenericApplicationOptions() { 
                Enabled = this.ObrotroOnlineViewModel.IncludeGoToMeeting,
                DeliveryOption = this.ObrotroOnlineViewModel.Option
            };
        }

        private GenericApplicationOptions GetGoToWebinarOption()
        {
            return new GenericApplicationOptions()
            {
                Enabled = this.ObrotroOnlineViewModel.IncludeGoToWebinar,
                DeliveryOption = this.ObrotroOnlineViewModel.Option
            };
        }

        private GenericApplicationOptions GetGoToTrainingOption()
        {
            return new GenericApplicationOptions()
            {
                Enabled = this.ObrotroOnlineViewModel.IncludeGoToTraining,
                DeliveryOption = this.ObrotroOnlineViewModel.Option
            };
        }
    }
}
