using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    /// <summary>
    /// The choice between a sign-in service of the store's own and one shared with other stores:
    /// each group of stores using one authentication service is offered under the stores' names.
    /// </summary>
    public class SharedAuthenticationViewModel : ControlViewModelBase
    {
        private bool isSharedAuth;
        private KeyValuePair<string, AuthenticationSiteSummary> selectedStoresGroup;
        private AuthenticationSiteSummary selectedAuthenticationSummary;

        public SharedAuthenticationViewModel(bool isFirstTimeUse)
        {
            IsFirstTimeUse = isFirstTimeUse;
            StoresGroups = new ObservableCollection<KeyValuePair<string, AuthenticationSiteSummary>>();
        }

        public bool IsFirstTimeUse { get; private set; }

        public bool IsHostedInWizard { get; set; }

        /// <summary>The stores' names (the key) and the authentication service they share.</summary>
        public ObservableCollection<KeyValuePair<string, AuthenticationSiteSummary>> StoresGroups { get; private set; }

        public bool CanShareAuth
        {
            get { return StoresGroups.Count > 0; }
        }

        public bool IsSharedAuth
        {
            get { return isSharedAuth; }
            set
            {
                if (isSharedAuth != value)
                {
                    isSharedAuth = value;
                    OnPropertyChanged("IsSharedAuth");
                }
            }
        }

        public KeyValuePair<string, AuthenticationSiteSummary> SelectedStoresGroup
        {
            get { return selectedStoresGroup; }
            set
            {
                selectedStoresGroup = value;
                OnPropertyChanged("SelectedStoresGroup");
                SelectedAuthenticationSummary = value.Value;
            }
        }

        public AuthenticationSiteSummary SelectedAuthenticationSummary
        {
            get { return selectedAuthenticationSummary; }
            private set
            {
                if (selectedAuthenticationSummary != value)
                {
                    selectedAuthenticationSummary = value;
                    OnPropertyChanged("SelectedAuthenticationSummary");
                }
            }
        }

        /// <summary>
        /// Lists the groups of stores by the authentication service they use and selects the
        /// given store's group (the first group when there is no store or it has none).
        /// </summary>
        public void InitializeViewModel(StoreSiteSummary store)
        {
            StoresGroups.Clear();
            if (!IsFirstTimeUse && StoresController.AllStoreSummaries != null)
            {
                foreach (var authSummary in StoresController.AllAuthSummaries)
                {
                    var stores = StoresController.GetStoresUsingAuthService(authSummary);
                    if (stores.Count > 0)
                    {
                        var names = string.Join(", ", stores.Select(s => s.IISSiteDetails.FriendlyName));
                        StoresGroups.Add(new KeyValuePair<string, AuthenticationSiteSummary>(names, authSummary));
                    }
                }
            }

            OnPropertyChanged("CanShareAuth");
            var storeGroup = store == null
                ? StoresGroups.FirstOrDefault()
                : StoresGroups.FirstOrDefault(g => StoresController.IsStoreUsingAuthService(store, g.Value));
            SelectedStoresGroup = storeGroup.Value == null ? StoresGroups.FirstOrDefault() : storeGroup;
        }
    }
}
