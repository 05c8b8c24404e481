/*
 * Backs a dialog that turns PNA support on or off for one store and chooses which PNA store is the
 * default for that store's IIS site. Initialize builds PnaStores from the PNA-enabled stores,
 * sorted by friendly name, followed by a separator and a "None" placeholder. It then reselects the
 * saved default by matching config URLs. UpdatePnaStores keeps that list in step when the PNA
 * option is toggled. SaveChangesInternal first enables or disables PNA through ILegacySupportBL
 * and then sets or clears the site's default. Each failure is reported as a
 * DeliveryServicesAdminException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Exceptions;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Comparers;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.LegacySupport
{
    public class EnableLegacySupportDialogViewModel : StoreDialogViewModelBase
    {
        private readonly ILegacySupportBL legacySupportBL;
        
        /// <summary>
        /// One instance is reused so that RemoveSeparator can find and remove it by reference
        /// before it is inserted again.
        /// </summary>
        private readonly Separator storesListSeparator;

        private bool isPnaSupportEnabled;
        private string pnaConfigFileUrl;
        private StoreSiteSummary selectedDefaultStore;

        public EnableLegacySupportDialogViewModel()
        {
            WindowTitle = Resources.EnableLegacySupport_Title;

            this.legacySupportBL = IoC.Resolve<ILegacySupportBL>();

            PnaStores = new ObservableCollection<object>();

            EnableLegacySupportCommand = new EnableLegacySupportCommand(this);

            // Placeholder for "no default store": a summary carrying only a friendly name from
            // resources. The code identifies it by reference, both in PnaStores and in
            // SelectedDefaultStore.
            NullDefaultPnaStore = new StoreSiteSummary { IISSiteDetails = new IISSiteDetails {FriendlyName = Resources.EnableLegacySupport_DefaultStore_None} };
            storesListSeparator = new Separator();

            // The dialog starts with "None" selected until Initialize looks up the saved default.
            SelectedDefaultStore = NullDefaultPnaStore;
        }
        
        public bool IsPnaSupportEnabled
        {
            get
            {
                return isPnaSupportEnabled;
            }
            set
            {
                if(isPnaSupportEnabled != value)
                {
                    isPnaSupportEnabled = value;
                    InvokePropertyChanged("IsPnaSupportEnabled");
                }
            }
        }

        public string PnaConfigFileUrl
        {
            get
            {
                return pnaConfigFileUrl;
            }
            set
            {
                if(pnaConfigFileUrl != value)
                {
                    pnaConfigFileUrl = value;
                    InvokePropertyChanged("PnaConfigFileUrl");
                }
            }
        }

        public StoreSiteSummary SelectedDefaultStore
        {
            get
            {
                return selectedDefaultStore;
            }
            set
            {
                if (selectedDefaultStore != value)
                {
                    selectedDefaultStore = value;
                    InvokePropertyChanged("SelectedDefaultStore");
                }
            }
        }

        public ICommand EnableLegacySupportCommand { get; set; }

        /// <summary>
        /// Typed as object because the list mixes store summaries with a Separator.
        /// </summary>
        public ObservableCollection<object> PnaStores { get; set; }

        protected StoreSiteSummary NullDefaultPnaStore { get; set; }

        private long SiteId
        {
            get
            {
                // Reads the current store's IIS site id, so StoreSummary must already be set
                // through SetStore.
                return StoreSummary.IISSiteDetails.Id;
            }
        }

        public void Initialize(List<StoreSiteSummary> stores, StoreSiteSummary currentStore)
        {
            // Only stores that already have PNA enabled are offered, ordered by friendly name with
            // NaturalStringComparer.
            var pnaStores = stores
                .Where(store => store.IsPnaSupportEnabled)
                .OrderBy(store => store.IISSiteDetails.FriendlyName, new NaturalStringComparer())
                .ToList();

            // Runs before anything that reads StoreSummary or SiteId, including GetDefaultPnaStore
            // below.
            SetStore(currentStore);

            IsPnaSupportEnabled = currentStore.IsPnaSupportEnabled;
            PnaConfigFileUrl = LegacySupportUtilities.GetPnaConfigUrlFromStore(currentStore);

            // The collection initializer appends the placeholder after the sorted stores, for
            // example [A, B, None]. InsertSeparator then turns this into [A, B, separator, None].
            PnaStores = new ObservableCollection<object>(pnaStores) { NullDefaultPnaStore };
            InsertSeparator();

            SelectedDefaultStore = GetDefaultPnaStore();
        }

        /// <summary>
        /// Returns the store whose PNA config URL equals the site's saved default URL. When nothing
        /// is saved, or no listed store matches, it returns the "None" placeholder. OfType skips
        /// the separator, and the placeholder is excluded from matching.
        /// </summary>
        private StoreSiteSummary GetDefaultPnaStore()
        {
            var pnaRedirectConfigUrl = legacySupportBL.GetDefaultPnaConfigUrl(SiteId);
            if (string.IsNullOrEmpty(pnaRedirectConfigUrl))
            {
                return NullDefaultPnaStore;
            }

            var matchedStore = PnaStores.OfType<StoreSiteSummary>()
                .Where(pnaStore => pnaStore != NullDefaultPnaStore)
                .FirstOrDefault(pnaStore => LegacySupportUtilities.GetPnaConfigUrlFromStore(pnaStore) == pnaRedirectConfigUrl);

            return matchedStore ?? NullDefaultPnaStore;
        }

        /// <summary>
        /// Keeps the list in step with the PNA option for the current store. Enabling puts the
        /// store at the top. Disabling removes it and drops it as the default if it was selected.
        /// The separator is removed first and reinserted last so only one sits before "None". For
        /// example, [S, separator, None] becomes [None] after disabling, and a single-item list
        /// gets no separator.
        /// </summary>
        public void UpdatePnaStores(bool pnaEnabled)
        {
            RemoveSeparator();

            if (pnaEnabled)
            {
                PnaStores.Insert(0, StoreSummary);
                InsertSeparator();
                return;
            }

            if (SelectedDefaultStore == StoreSummary)
            {
                SelectedDefaultStore = NullDefaultPnaStore;
            }

            PnaStores.Remove(StoreSummary);
            InsertSeparator();
        }

        /// <summary>
        /// The two steps are independent: if setting the default fails, the PNA enable or disable
        /// from the first step stays in effect.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            try
            {
                if (IsPnaSupportEnabled)
                {
                    var usePasswordChange = LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(StoreSummary);
                    legacySupportBL.EnablePnaSupport(StoreSummary.IISSiteDetails, usePasswordChange, StoreSummary.IsAnonymous);
                }
                else
                {
                    legacySupportBL.DisablePnaSupport(StoreSummary.IISSiteDetails);
                }

                // The cached summary changes only after the business-layer call has returned
                // without throwing.
                StoreSummary.IsPnaSupportEnabled = isPnaSupportEnabled;
            }
            catch(Exception e)
            {
                Logger.TraceError(Resources.EnableLegacySupport_EnableDisablePna_ErrorMessage);
                throw new DeliveryServicesAdminException(Resources.EnableLegacySupport_EnableDisablePna_ErrorMessage, e);
            }

            try
            {
                // Choosing "None" clears the site's default. Any other store is saved by its PNA
                // config URL, the same key GetDefaultPnaStore matches on.
                if (SelectedDefaultStore == NullDefaultPnaStore)
                {
                    legacySupportBL.ClearDefaultPnaStore(SiteId);
                }
                else
                {
                    var pnaConfigFileUrl = LegacySupportUtilities.GetPnaConfigUrlFromStore(SelectedDefaultStore);
                    legacySupportBL.SetDefaultPnaStore(SiteId, pnaConfigFileUrl);
                }
            }
            catch(Exception e)
            {
                SelectedDefaultStore = NullDefaultPnaStore;
                throw new DeliveryServicesAdminException(Resources.EnableLegacySupport_SetDefaultStore_ErrorMessage, e);
            }
        }

        protected override void ValidateInternal()
        {
            // This dialog has no invalid state; any combination of options is accepted.
            IsValid = true;
            InvalidReason = null;
        }

        /// <summary>
        /// Inserts the separator just before "None", and only when the list holds more than one
        /// item, which means at least one store besides the placeholder.
        /// </summary>
        private void InsertSeparator()
        {
            if (PnaStores.Count > 1)
            {

                var indexOfNone = PnaStores.IndexOf(NullDefaultPnaStore );
                Logger.TraceInfo("Index of None option :{0}", indexOfNone);

                PnaStores.Insert(indexOfNone, storesListSeparator);
            }
        }

        private void RemoveSeparator()
        {
            if (PnaStores.Remove(storesListSeparator))
            {
                Logger.TraceInfo("Separator was removed");
            }
        }
    }
}
