/*
 * Wraps a RemoteAccessViewModel that holds one store's remote access choices, and hands store
 * setup, validation and saving to it. SetStore passes the store down and sets the remote access
 * type from the store account, and validation copies the inner model's verdict. Saving writes the
 * gateways, the account's remote access type and the store account, then notifies services of the
 * auth change and refreshes the store.
 */
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.RemoteAccess
{
    public class EnableRemoteAccessDialogViewModel : StoreDialogViewModelBase
    {
        public EnableRemoteAccessDialogViewModel()
        {
            Logger.TraceInfo("EnableRemoteAccessDialogViewModel ctor");
            Description = Resources.EnableRemoteAccessDialogViewModel_SelectMultipleGateways;
            RemoteAccessViewModel = new RemoteAccessViewModel();
        }

        public override void SetStore(StoreSiteSummary store)
        {
            // This model and the inner one hold the same store object, because saving reads
            // StoreSummary here and StoreSiteSummary on the inner model.
            base.SetStore(store);

            RemoteAccessViewModel.SetStore(store);
            RemoteAccessViewModel.SetRemoteAccessTypeFromStoreAccount();
        }

        private Dispatcher dispatcher;
        /// <summary>
        /// Setting it also pushes the same dispatcher into RemoteAccessViewModel; the dialog sets
        /// it once, in its constructor.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get
            {
                return dispatcher;
            }
            set
            {
                dispatcher = value;
                RemoteAccessViewModel.Dispatcher = value;
            }
        }

        public RemoteAccessViewModel RemoteAccessViewModel { get; private set; }

        /// <summary>
        /// Makes no checks of its own: the dialog is valid exactly when the inner model is, and it
        /// takes the inner model's reason.
        /// </summary>
        protected override void ValidateInternal()
        {
            base.IsValid = RemoteAccessViewModel.IsValid;
            base.InvalidReason = RemoteAccessViewModel.InvalidReason;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("[EnableRemoteAccessViewModel.Save] Updating store gateways and beacons");

            RemoteAccessViewModel.UpdateStoreGateways();
            RemoteAccessViewModel.RoamingBL.SetAccountRemoteAccessType(RemoteAccessViewModel.StoreSiteSummary.IISSiteDetails.GetServiceRef(), RemoteAccessViewModel.SelectedRemoteAccessType.RemoteAccessType);

            RemoteAccessViewModel.UpdateStoreAccount();

            // The auth passthrough deployment step runs only when the inner model reports
            // ShouldDisplayWarning.
            if (RemoteAccessViewModel.ShouldDisplayWarning)
            {
                AGPassthrough.EnsureDeployedAndEnabled(RemoteAccessViewModel.StoreSiteSummary.AuthSummary);
            }

            // Services are told about the auth change before the store is refreshed from its IIS
            // site details.
            StoreSummary.UpdateServicesAboutAuthChange();

            StoresController.RefreshStore(StoreSummary.IISSiteDetails);
        }
    }
}
