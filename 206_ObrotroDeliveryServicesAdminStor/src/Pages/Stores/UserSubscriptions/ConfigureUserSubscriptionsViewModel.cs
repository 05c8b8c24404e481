/*
 * Lets the wizard choose whether users may subscribe in a store, stored as the store's locked-down
 * flag. The options are inverted: enabling subscriptions means not locked down. SetStore runs on
 * the page's dispatcher when one is present and preselects the option matching IsLockedDown.
 * SaveChanges calls SetLockedDownStore only when the selection differs, then updates the flag on
 * the summary. SetStore must run with a non-null store before SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserSubscriptions
{
    public class ConfigureUserSubscriptionsViewModel : WizardPageViewModelBase
    {
        private SubscriptionOption selectedOption;

        public ConfigureUserSubscriptionsViewModel()
        {
            this.StoresBL = IoC.Resolve<IStoresBL>();
            // Enable maps to false and Disable to true, because RepresentsState holds the
            // locked-down value rather than the subscription setting.
            this.SubscriptionOptions = new List<SubscriptionOption>
            {
                new SubscriptionOption { 
                    Caption       = Resources.ConfigureUserSubscriptions_Enable_Caption,
                    InfoText      = Resources.ConfigureUserSubscriptions_Enable_InfoText,
                    RepresentsState = false
                },
                new SubscriptionOption { 
                    Caption       = Resources.ConfigureUserSubscriptions_Disable_Caption,
                    InfoText      = Resources.ConfigureUserSubscriptions_Disable_InfoText,
                    RepresentsState = true
                }
            };
            
        }

        public List<SubscriptionOption> SubscriptionOptions { get; private set; }

        public SubscriptionOption SelectedOption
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

        private IStoresBL StoresBL { get; set; }
        private StoreSiteSummary StoreSummary { get; set; }

        /// <summary>
        /// Dispatcher stays null until the page assigns it; while it is null, SetStoreImpl runs on
        /// the calling thread.
        /// </summary>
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

        public override void SaveChanges()
        {
            // For example, a store that is locked down (true) with the Enable option (false)
            // selected gives differing values, so the store is unlocked.
            if (this.SelectedOption.RepresentsState != this.StoreSummary.IsLockedDown)
            {
                Logger.TraceInfo("Configuring Locked down status for Store '{0}' to {1}", this.StoreSummary.IISSiteDetails.FriendlyName, this.SelectedOption.RepresentsState);
                this.StoresBL.SetLockedDownStore(this.StoreSummary.IISSiteDetails, this.SelectedOption.RepresentsState);
                // The flag is updated after the call, so a repeated save with the same selection
                // does nothing. If the call throws, the flag keeps its old value.
                this.StoreSummary.IsLockedDown = this.SelectedOption.RepresentsState;
            }
        }

        public override void OnShow()
        {

        }

        public override string DisplayName
        {
            get
            {
                return Resources.ConfigureUserSubscriptions_Page_DisplayName;
            }
        }

        public override string TitleText
        {
            get
            {
                return Resources.ConfigureUserSubscriptions_Page_TitleText;
            }
        }

        public override void UpdateIsValidFlags()
        {
            this.IsValid = true;
        }

        private void SetStoreImpl(StoreSiteSummary storeSummary)
        {
            this.StoreSummary = storeSummary;
            // A null store keeps the earlier selection.
            if (this.StoreSummary != null)
            {
                // IsLockedDown true selects the second (Disable) option; false selects the first
                // (Enable) option.
                this.SelectedOption = this.SubscriptionOptions.FirstOrDefault(x => x.RepresentsState == this.StoreSummary.IsLockedDown);
            }
        }
    }

    /// <summary>
    /// One choice: a display caption and info text, plus the locked-down value it stands for.
    /// </summary>
    public class SubscriptionOption
    {
        public string Caption { get; set; }
        public string InfoText { get; set; }
        public bool RepresentsState { get; set; }   
    }
   
}
