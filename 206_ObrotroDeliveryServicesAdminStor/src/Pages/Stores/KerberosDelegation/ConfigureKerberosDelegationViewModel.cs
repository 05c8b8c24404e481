/*
 * Lets the wizard turn Kerberos delegation on or off for one store, offered as two fixed options.
 * The store business layer is resolved from IoC at construction. SetStore runs on the page's
 * dispatcher when one is set; it keeps the store summary and preselects the option matching its
 * IsKerberosDelegationEnabled flag. SaveChanges calls ConfigureKerberosDelegation only when the
 * selection differs from that flag, and then updates the flag on the summary. For this reason
 * SetStore must run with a non-null store first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.KerberosDelegation
{
    public class ConfigureKerberosDelegationViewModel : WizardPageViewModelBase
    {
        private KerberosDelegationOption selectedOption;

        public ConfigureKerberosDelegationViewModel()
        {
            this.StoresBL = IoC.Resolve<IStoresBL>();
            // The first option maps to enabled (true) and the second to disabled (false); each
            // flag value matches exactly one option.
            this.KerberosDelegationOptions = new List<KerberosDelegationOption>
            {
                new KerberosDelegationOption { 
                    Caption         = Resources.ConfigureKerberosDelegation_Enable_Caption,
                    InfoText        = Resources.ConfigureKerberosDelegation_Enable_InfoText,
                    RepresentsState = true
                },
                new KerberosDelegationOption { 
                    Caption         = Resources.ConfigureKerberosDelegation_Disable_Caption,
                    InfoText        = Resources.ConfigureKerberosDelegation_Disable_InfoText,
                    RepresentsState = false
                }
            };
        }
        
        public List<KerberosDelegationOption> KerberosDelegationOptions { get; private set; }

        public KerberosDelegationOption SelectedOption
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

        public void SetStore(StoreSiteSummary storeSummary)
        {
            if (this.Dispatcher != null)
            {
                // Invoke blocks until the UI thread has run SetStoreImpl, so the SelectedOption
                // change is raised on that thread.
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

        private void SetStoreImpl(StoreSiteSummary storeSummary)
        {
            this.StoreSummary = storeSummary;
            // A null store leaves the current selection untouched.
            if (this.StoreSummary != null)
            {
                // For example, a store with delegation enabled selects the first option.
                this.SelectedOption = this.KerberosDelegationOptions.FirstOrDefault(x => x.RepresentsState == this.StoreSummary.IsKerberosDelegationEnabled);
            }
        }

        public override void SaveChanges()
        {
            // The comparison is against the summary's flag, so saving twice with the same
            // selection calls the business layer only once.
            if (this.SelectedOption.RepresentsState != this.StoreSummary.IsKerberosDelegationEnabled)
            {
                Logger.TraceInfo("Configuring Kerberos Delegation for Store '{0}' to {1}", this.StoreSummary.IISSiteDetails.FriendlyName, this.SelectedOption.RepresentsState);
                this.StoresBL.ConfigureKerberosDelegation(this.StoreSummary.IISSiteDetails, this.SelectedOption.RepresentsState);
                // The flag is set after the call so the summary reflects the new state. If
                // ConfigureKerberosDelegation throws, this line is skipped and the flag keeps its
                // old value.
                this.StoreSummary.IsKerberosDelegationEnabled = this.SelectedOption.RepresentsState;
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
                return Resources.ConfigureKerberosDelegation_Page_DisplayName;
            }
        }

        public override string TitleText
        {
            get
            {
                return Resources.ConfigureKerberosDelegation_Page_TitleText;
            }
        }
    }

    /// <summary>
    /// One selectable choice: a caption and info text for display, and RepresentsState for the flag
    /// value it stands for.
    /// </summary>
    public class KerberosDelegationOption
    {
        public string Caption { get; set; }
        public string InfoText { get; set; }
        public bool RepresentsState { get; set; }   
    }
}
