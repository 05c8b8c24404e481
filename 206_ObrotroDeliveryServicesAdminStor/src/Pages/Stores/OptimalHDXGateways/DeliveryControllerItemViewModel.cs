/*
 * Holds one gateway row of the Optimal HDX page: the gateway, the farms and zones mapped to it,
 * and a direct-access flag. Any add, remove or clear on either list raises change notifications
 * for both list properties, so bindings see the edits. The commands that edit farms or zones call
 * ValidateExternalOnlySetting afterwards, and it clears direct access once both lists are empty.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;

using Obrotro.Console.Common;
using Obrotro.Console.CommonControls;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{

    /// <summary>
    /// View Model backing the DeliveryController portion of the Optimal HDX Gateway page
    /// </summary>
    public class DeliveryControllerItemViewModel : ViewModelBase
    {

        private HDXGatewayItem gateway = null;
        private bool directAccess = false;

        /// <summary>
        /// Contructor
        /// </summary>
        public DeliveryControllerItemViewModel(HDXGatewayItem selectedGateway, System.Collections.Generic.List<string> farms = null)
        {
            Farms = new ObservableCollection<string>();
            Zones = new ObservableCollection<string>();

            // The setter ignores null, so passing null leaves the gateway unset.
            Gateway = selectedGateway;

            if (farms != null)
            {
                // The list is filled before the handlers are attached, so the initial farms raise
                // no notifications.
                Farms.AddRange(farms);
            }

            Farms.CollectionChanged += OnItemChanged;
            Zones.CollectionChanged += OnItemChanged;

            // The field starts as false, so this always raises a DirectAccess change during
            // construction.
            DirectAccess = true;
        }

        #region Properties 

        public ObservableCollection<string> Farms { get; private set; }
        public ObservableCollection<string> Zones { get; private set; }

        #endregion // Props

        #region Properties backed by UI controls

        /// <summary>
        /// Gets or sets if direct access is enabled
        /// </summary>
        public bool DirectAccess
        {
            set
            {
                if (directAccess != value)
                {
                    directAccess = value;
                    OnPropertyChanged<bool>(() => DirectAccess);
                }
            }
            get
            {
                return directAccess;
            }
        }

        /// <summary>
        /// Gets or sets the gateway
        /// </summary>
        public HDXGatewayItem Gateway
        {
            set
            {
                // Null is ignored, so a gateway that has been set cannot be cleared through this
                // property.
                if (value == null || gateway == value)
                {
                    return;
                }

                gateway = value;
                OnPropertyChanged<HDXGatewayItem>(() => Gateway);
            }
            get
            {
                return gateway;
            }
        }

        #endregion // Public properties bound to controls

        #region Event handlers

        /// <summary>
        /// Raises both properties whichever list changed, because the sender is not checked.
        /// </summary>
        private void OnItemChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged<ObservableCollection<string>>(() => Farms);
            OnPropertyChanged<ObservableCollection<string>>(() => Zones);
        }

        #endregion

        public void ValidateExternalOnlySetting()
        {
            // External only should be disabled for direct access
            if (Farms.Count == 0 && Zones.Count == 0)
            {
                // This only switches direct access off; nothing here turns it back on when farms
                // or zones are added.
                DirectAccess = false;
            }
        }

        public override string ToString()
        {
            // Returns an empty string when there is no gateway or the gateway has no name.
            return Gateway == null || Gateway.Name == null ? "" : Gateway.Name;
        }
    }
}
