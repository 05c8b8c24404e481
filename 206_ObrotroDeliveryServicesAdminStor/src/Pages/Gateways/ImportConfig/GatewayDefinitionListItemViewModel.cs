/*
 * Represents one gateway from an imported NetScaler configuration document as a list row with a
 * state, an icon, a tooltip and an import-button caption. The state picks the icon. Setting Icon
 * also raises notifications for the tooltip and caption, which read GatewayState, so the state
 * must be set first. The row's command selects the row in the parent view model and runs the
 * import wizard for this gateway; an OK result marks the row Imported.
 */
using System;
using System.Linq.Expressions;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.ImportGatewayConfig;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.VServerDisplay;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Gateway = Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.Gateway;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public class GatewayDefinitionListItemViewModel : Console.CommonControls.ViewModelBase
    {
        #region Class Variables

        NetScalerConfigurationDocument document;
        Icon icon;
        string gatewayAddress;
        ImportAndSelectVServerViewModel parentViewModel;

        // Describes the state a Gateway Definition can be in
        public enum GatewayStates
        {
            Ready,
            Imported, 
            InvalidUrl,
            InvalidCertificate
        }
        /// <summary>
        /// Represents the state currently for this gateway definition 
        /// </summary>
        public GatewayStates GatewayState;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds a row in the Ready state. gatewayId indexes document.Document.Gateways, so it
        /// must be a valid position in that list, and the gateway's address is copied into the row
        /// only here.
        /// </summary>
        public GatewayDefinitionListItemViewModel(NetScalerConfigurationDocument document, int gatewayId, ImportAndSelectVServerViewModel parentViewModel)
        {
            AssociatedGateway = document.Document.Gateways[gatewayId];
            GatewayState = GatewayStates.Ready;
            Icon = Icon.Information;
            GatewayAddress = AssociatedGateway.Address;
            GatewayId = gatewayId;
            this.document = document;
            this.parentViewModel = parentViewModel;
        }

        public GatewayDefinitionListItemViewModel(NetScalerConfigurationDocument document, int gatewayId, ImportAndSelectVServerViewModel parentViewModel, GatewayStates state)
        {
            AssociatedGateway = document.Document.Gateways[gatewayId];
            GatewayState = state;

            // Ready shows the information icon and Imported the OK icon; both invalid states, like
            // any undefined value, show the error icon.
            switch (state)
            {
                case GatewayStates.Ready:
                    Icon = Icon.Information;
                    break;
                case GatewayStates.Imported:
                    Icon = Icon.Ok;
                    break;
                case GatewayStates.InvalidUrl:
                    Icon = Icon.Error;
                    break;
                case GatewayStates.InvalidCertificate:
                    Icon = Icon.Error;
                    break;
                default:
                    Icon = Icon.Error;
                    break;
            }

            GatewayAddress = AssociatedGateway.Address;
            GatewayId = gatewayId;
            this.document = document;
            this.parentViewModel = parentViewModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// GatewayState is a plain field with no notification, so the tooltip and button text
        /// refresh only when Icon is assigned.
        /// </summary>
        public Icon Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                OnPropertyChanged(() => Icon);
                OnPropertyChanged(() => IconToolTip);
                OnPropertyChanged(() => ImportButtonText);
            }
        }

        public Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.Gateway AssociatedGateway { get; private set; }

        public string IconToolTip
        {
            get
            {
                switch (GatewayState)
                {
                    case GatewayStates.Ready:
                        return Resources.ImportAndSelectVServerDialog_VServerReadyForImport_Text;
                    case GatewayStates.Imported:
                        return Resources.ImportAndSelectVServerDialog_VServerImported_Text;
                    case GatewayStates.InvalidUrl:
                        return Resources.ImportAndSelectVServerDialog_VServerUnimportable_Text;
                    case GatewayStates.InvalidCertificate:
                        return Resources.ImportAndSelectVServerDialog_VServerInvalidCertificate_Text;
                    default:
                        // Only reached for a value outside the four defined states.
                        return Resources.ImportAndSelectVserverViewModel_InvalidReason_FileNotFound;
                }
            }
        }

        public string GatewayAddress
        {
            get { return gatewayAddress; }
            private set
            {
                gatewayAddress = value;
                OnPropertyChanged(() => GatewayAddress);
            }
        }

        public int GatewayId { get; private set; }

        public RelayCommand ShowNetScalerWizard
        {
            get
            {
                // A new, always-enabled command is created on every read, and each one runs
                // DisplayGatewayImportWizard for this row.
                return new RelayCommand(DisplayGatewayImportWizard, () => true);
            }
        }

        private void DisplayGatewayImportWizard()
        {
            // The selection change is queued on the parent's dispatcher with BeginInvoke instead
            // of being assigned inline, so it runs later on that dispatcher's thread, not
            // synchronously within this call.
            parentViewModel.Dispatcher.BeginInvoke((Action)(() => parentViewModel.SelectedGateway = this));

            // The controller gets the same document and gateway index as this row and is disposed
            // when the wizard closes, whatever the result.
            using (ImportGatewayConfigWizardController controller = new ImportGatewayConfigWizardController(document, GatewayId))
            {
                if(System.Windows.Forms.DialogResult.OK == controller.ShowWizard("Gateways", null, Resources.GatewayImportConfig_WizardCaption))
                {
                    // State is set before Icon because the Icon setter raises the notifications
                    // that make IconToolTip and ImportButtonText re-read GatewayState; in the
                    // reverse order they would show the old state's text.
                    GatewayState = GatewayStates.Imported;
                    Icon = Icon.Ok;
                }
            }
        }

        public string ImportButtonText
        {
            // The import caption shows only while the row is Ready; Imported and both invalid
            // states show the update caption.
            get { return GatewayState == GatewayStates.Ready ? Resources.GatewayDefinitionListItemViewModel_ImportButtonText_Import : Resources.GatewayDefinitionListItemViewModel_ImportButtonText_Update; }
        }

        #endregion
    }
}
