/*
 * Lets the wizard switch whether a store is advertised, by choosing one of two fixed options. The
 * page supplies a Dispatcher. SetStore then loads the store on that UI thread, reads its published
 * state through RemoteAccessController and preselects the matching option. SaveChanges compares
 * the selection with the state read at load time and calls RemoteAccessController only when they
 * differ. SetStore must run with a non-null store before SaveChanges, because SaveChanges reads
 * SelectedOption and StoreSummary without checking them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Stores.Properties;


namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvertiseStore
{
    public class ConfigureAdvertiseStoreViewModel : WizardPageViewModelBase
    {
        private AdvertiseStoreOption selectedOption;

        public ConfigureAdvertiseStoreViewModel()
        {
            // The two options have a fixed order: the first maps to published (true) and the
            // second to hidden (false), so any boolean state matches exactly one of them.
            this.AdvertiseStoreOptions = new List<AdvertiseStoreOption>
            {
                new AdvertiseStoreOption { 
                    Caption       = Resources.ConfigureAdvertiseStore_Advertise_Caption,
                    InfoText      = Resources.ConfigureAdvertiseStore_Advertise_InfoText,
                    RepresentsState = true
                },
                new AdvertiseStoreOption { 
                    Caption       = Resources.ConfigureAdvertiseStore_Hide_Caption,
                    InfoText      = Resources.ConfigureAdvertiseStore_Hide_InfoText,
                    RepresentsState = false
                }
            };

        }
        public List<AdvertiseStoreOption> AdvertiseStoreOptions { get; private set; }

        public AdvertiseStoreOption SelectedOption
        {
            get
            {
                return this.selectedOption;
            }
            set
            {
                this.selectedOption = value;
                this.OnPropertyChanged("SelectedOption");
            }
        }

        private StoreSiteSummary StoreSummary { get; set; }

        public void SetStore(StoreSiteSummary storeSummary)
        {
            // Dispatcher is null until a page constructor assigns it. Invoke runs synchronously,
            // so the selection is set and its change is raised on the UI thread before SetStore
            // returns.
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
        /// Holds the published state as read by SetStore; SaveChanges compares against it to decide
        /// whether anything changed.
        /// </summary>
        public bool IsAccountPublished { get; set; }


        private void SetStoreImpl(StoreSiteSummary storeSummary)
        {
            this.StoreSummary = storeSummary;
            // A null store only clears StoreSummary and leaves the previous selection and
            // IsAccountPublished as they were.
            if (this.StoreSummary != null)
            {
                this.IsAccountPublished = RemoteAccessController.IsAccountPublished(this.StoreSummary);
                // For example, a published store yields true and selects the first (advertise)
                // option.
                this.SelectedOption = this.AdvertiseStoreOptions.FirstOrDefault(x => x.RepresentsState == this.IsAccountPublished);
            }
        }

        public override void SaveChanges()
        {
            // If the selection is unchanged, nothing is written. For example, published true with
            // the hide option selected calls SetPublishStatus with false.
            if (this.SelectedOption.RepresentsState != this.IsAccountPublished)
            {
                Logger.TraceInfo("Configuring Advertise Store for Store '{0}' to {1}", this.StoreSummary.IISSiteDetails.FriendlyName, this.SelectedOption.RepresentsState);
                RemoteAccessController.SetPublishStatus(this.StoreSummary, this.SelectedOption.RepresentsState);
            }
        }
        
        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            this.IsValid = true;
        }

        public override string DisplayName
        {
            get
            {
                return Resources.ConfigureAdvertiseStore_Page_DisplayName;
            }
        }

        public override string TitleText
        {
            get
            {
                return Resources.ConfigureAdvertiseStore_Page_TitleText;
            }
        }
    }

    public class AdvertiseStoreOption
    {
        public string Caption { get; set; }

        public string InfoText { get; set; }
	
        public bool RepresentsState { get; set; }   
    }
}
