/*
 * Backs the wizard page for legacy services support. It holds whether PNA access is enabled,
 * whether the new store becomes the site's default PNA store, the resulting URL and a warning
 * text. Store name, IIS site id and base URL arrive through StoreCreationDetailsEvent, which is
 * subscribed in the constructor and unsubscribed in Dispose. OnShow uses these values to build the
 * URL and look up any existing default store. The flag setters chain: setting
 * IsXenAppServicesEnabled recomputes IsDefaultStore, which recomputes WarningText.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class WizardPageXenAppServicesViewModel : WizardPageViewModelBase
    {
        #region Ctor

        public WizardPageXenAppServicesViewModel()
        {
            // Enabling here also sets IsDefaultStore to true, since DefaultPnaStore is still null.
            IsXenAppServicesEnabled = true;

            var eventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
            eventAggregator.GetEvent<StoreCreationDetailsEvent>().Subscribe(OnStoreCreationDetails);
        }

        #endregion

        #region Bindable Properties

        private bool isXenAppServicesEnabled;
        /// <summary>
        /// Raises a change on every assignment, even of the same value, then re-derives
        /// IsDefaultStore, which is true only when the services are enabled and no default store
        /// exists.
        /// </summary>
        public bool IsXenAppServicesEnabled
        {
            get
            {
                return isXenAppServicesEnabled;
            }
            set
            {
                isXenAppServicesEnabled = value;
                OnPropertyChanged("IsXenAppServicesEnabled");
                IsDefaultStore = (DefaultPnaStore == null && isXenAppServicesEnabled);
            }
        }

        private bool isDefaultStore;
        /// <summary>
        /// WarningText is set only when the services are enabled, no default store exists and this
        /// store is not made the default. For example, with the services enabled, no existing
        /// default and IsDefaultStore set false, the warning shows; any existing default clears it.
        /// </summary>
        public bool IsDefaultStore
        {
            get
            {
                return isDefaultStore;
            }
            set
            {
                isDefaultStore = value;
                OnPropertyChanged("IsDefaultStore");
                WarningText = (IsXenAppServicesEnabled && DefaultPnaStore == null && !isDefaultStore) ? Resources.WizardPageXenAppServicesUrl_DefaultStore_WarningText : string.Empty;
            }
        }

        private string xenAppServicesUrl;
        public string XenAppServicesUrl
        {
            get
            {
                return xenAppServicesUrl;
            }
            set
            {
                xenAppServicesUrl = value;
                OnPropertyChanged("XenAppServicesUrl");
            }
        }

        private string warningText;
        public string WarningText
        {
            get
            {
                return warningText;
            }
            set
            {
                warningText = value;
                OnPropertyChanged("WarningText");
            }
        }

        #endregion

        #region Private Properties

        private string StoreName { get; set; }
        private string HostBaseUrl { get; set; }
        private long SiteId { get; set; }
        /// <summary>
        /// Existing default PNA store for SiteId, loaded in OnShow; null means none exists, which
        /// drives both the default flag and the warning.
        /// </summary>
        private StoreSiteSummary DefaultPnaStore { get; set; }

        #endregion

        public override void SaveChanges()
        {
        }

        /// <summary>
        /// DefaultPnaStore must be loaded before IsDefaultStore is assigned, because that setter's
        /// warning reads it.
        /// </summary>
        public override void OnShow()
        {
            XenAppServicesUrl = GetXenAppServiceUrl();
            DefaultPnaStore = LegacySupportUtilities.GetDefaultPnaStore(SiteId);
            IsDefaultStore = DefaultPnaStore == null;
        }

        /// <summary>
        /// Returns an empty string until both the store name and base URL are known, for example
        /// before StoreCreationDetailsEvent has arrived.
        /// </summary>
        private string GetXenAppServiceUrl()
        {
            return string.IsNullOrEmpty(StoreName) || string.IsNullOrEmpty(HostBaseUrl) ? string.Empty : LegacySupportUtilities.GetPnaConfigUrlFromStoreName(StoreName, HostBaseUrl);
        }

        #region Inherited Methods

        /// <summary>
        /// The page has nothing to validate, so it is always valid.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            IsValid = true;
        }

        #endregion

        #region Inherited Properties

        public override string DisplayName
        {
            get { return Resources.WizardPageXenAppServicesUrl_DisplayName; }
        }

        public override string TitleText
        {
            get { return Resources.WizardPageXenAppServicesUrl_TitleText; }
        }

        public override string DescriptionText
        {
            get { return Resources.WizardPageXenAppServicesUrl_DescriptionText; }
        }


        #endregion

        #region EventHandlers

        /// <summary>
        /// Copies values from the service-location page; they are used on the next OnShow.
        /// </summary>
        private void OnStoreCreationDetails(StoreCreationDetailsEventArgs eventArgs)
        {
            StoreName = eventArgs.CreateStoreViewModel.ServiceLocation.FriendlyName;
            SiteId = eventArgs.CreateStoreViewModel.ServiceLocation.SelectedIISSite.Id;
            HostBaseUrl = eventArgs.CreateStoreViewModel.ServiceLocation.HostBaseUrl;
        }

        #endregion
       
        #region IDisposable Methods

        /// <summary>
        /// Unsubscribes so the event aggregator stops delivering events to this page after it is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var eventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
                eventAggregator.GetEvent<StoreCreationDetailsEvent>().Unsubscribe(OnStoreCreationDetails);
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
