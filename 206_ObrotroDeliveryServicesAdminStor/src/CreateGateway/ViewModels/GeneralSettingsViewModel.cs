using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using IServiceLocator = Obrotro.DeliveryServices.Admin.Utils.IoC;
namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    /// <summary>
    /// First wizard page; it holds the gateway name and address and settles the fields that depend
    /// on version and usage before saving.
    /// </summary>
    public class GeneralSettingsViewModel : WizardPageViewModelBase, IGeneralSettingsViewModel
    {
        private readonly ExtendedGatewayDTO gatewayDTO;

        public GeneralSettingsViewModel(ExtendedGatewayDTO gateway)
        {
            gatewayDTO = gateway;
            // Any edit to the gateway re-evaluates whether the page has its required data and
            // tells the wizard the data changed.
            gatewayDTO.PropertyChanged += OnGatewayPropertyChanged;

            UpdateHasDataFlag();
        }

        public bool AGBasicPasswordRequired { get { return StoresNode.AGBasicPasswordRequired; } }

        public ExtendedGatewayDTO GatewayDTO { get { return gatewayDTO; } }
        public List<string> GatewayNamesInUse { get; set; }
        public bool CanChangeDeploymentMode
        {
            get
            {
                return true;
            }
        }

        private void OnGatewayPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Logger.TraceInfo("GeneralSettingsViewModel.OnGatewayPropertyChanged - " + e.PropertyName);

            UpdateHasDataFlag();
            OnPropertyChanged("DataModified");
        }

        /// <summary>
        /// Name and address are the only required inputs; whitespace-only values count as missing.
        /// </summary>
        protected void UpdateHasDataFlag()
        {
            //By default scope test result to true
            HasAllData = true;

            if (GeneralSettingsValidationHelper.IsEmptyString(gatewayDTO.Name))
            {
                HasAllData = false;
                return;
            }

            if (GeneralSettingsValidationHelper.IsEmptyString(gatewayDTO.Address))
            {
                HasAllData = false;
                return;
            }
        }

        /// <summary>
        /// Reset before checking so an earlier failure reason does not linger once the input
        /// becomes valid.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            InvalidReason = string.Empty;
            IsValid = true;

            string invalidReason;
            if (!GeneralSettingsValidationHelper.ValidateGatewayDetails(gatewayDTO, GatewayNamesInUse, out invalidReason))
            {
                InvalidReason = invalidReason;
                IsValid = false;
                return;
            }
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageGeneralSettings_DisplayName; }
        }

        public override string TitleText
        {
            get { return Resources.GeneralSettings_GatewaySettings_Title; }
        }

        public override string DescriptionText
        {
            get { return Resources.GeneralSettings_GeneralSettings_Description; }
        }

        public override void SaveChanges()
        {
            // The order below matters: the deployment type is fixed first, then cleanup depends on
            // it, then usage-specific defaults overwrite whatever is left.
            Logger.TraceInfo("SaveChangesInternal: [Name: {0}] [{1}]", GatewayDTO.Name, GatewayDTO.Address);

            // For version 5, the deployment mode is always AccessController. And in any case, the user will not be able to see
            // or change the mode when creating a new gateway.
            if (gatewayDTO.AccessGatewayVersion == AccessGatewayVersion.Version5x)
            {
                if (gatewayDTO.DeploymentType == DeploymentMode.AccessController)
                {
                    gatewayDTO.CallbackURL = null;
                }
                // Version 5 gateways always get gateway-known logon with no smart-card fallback and
                // no IP address.
                gatewayDTO.IPAddress = string.Empty;
                gatewayDTO.Logon = LogonType.GatewayKnows;
                gatewayDTO.SmartCardFallback = LogonType.None;
            }
            else
            {
                // Versions other than 5 are Appliance deployments, which leads into the cleanup
                // of STAs and cluster nodes below.
                gatewayDTO.DeploymentType = DeploymentMode.Appliance;
            }
            if (gatewayDTO.DeploymentType == DeploymentMode.Appliance)
            {
                if (gatewayDTO.SilentAuthenticationURLs != null)
                {
                    //There is no stas in AG10x
                    if(gatewayDTO.SilentAuthenticationURLs != null)
                        gatewayDTO.SilentAuthenticationURLs.Clear();

                    //There is no cluster nodes in AG10x
                    if(gatewayDTO.ClusterNodes != null)
                        gatewayDTO.ClusterNodes.Clear();
                }
            }

            //Default name of smart card fall back
            if (gatewayDTO.Logon != LogonType.SmartCard)
            {
                // A fallback only makes sense with smart-card logon, so for any other logon it is
                // reset.
                gatewayDTO.SmartCardFallback = LogonType.None;
            }

            // If NetScaler is for StoreFront, reset the config of STA server to default
            if (GatewayDTO.GatewayUsage == NetscalerUsage.Authentication_only)
            {
                GatewayDTO.DefaultSTAConfig();
            }
            // Otherwise reset the config of authentication to default
            else if (GatewayDTO.GatewayUsage == NetscalerUsage.HDX_routing_only)
            {
                GatewayDTO.DefaultAuthConfig();
            }

            // The gateway is persisted on every save of this page, not only when the wizard
            // finishes.
            IRoamingBL roamingBl = IoC.Resolve<IRoamingBL>();
            roamingBl.UpdateGateway(GatewayDTO);
        }

        public override void OnShow() { }
    }
}
