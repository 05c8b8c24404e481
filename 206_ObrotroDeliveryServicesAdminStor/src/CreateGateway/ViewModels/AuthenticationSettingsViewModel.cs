/*
 * Drives the authentication settings page over the shared ExtendedGatewayDTO. The page is hidden
 * while the gateway usage is HDX routing only, and visibility is recomputed whenever the DTO
 * raises GatewayChanged. Every DTO property change recomputes HasAllData and raises DataModified.
 * Validation is delegated to AuthenticationSettingsValidationHelper unless the logon is
 * UsedForHDXOnly. SaveChanges normalizes fields according to version, deployment and logon, then
 * persists the gateway through IRoamingBL.UpdateGateway.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using System;
    using System.ComponentModel;

    public class AuthenticationSettingsViewModel : WizardPageViewModelBase
    {
        private readonly ExtendedGatewayDTO gatewayDTO;  

        public AuthenticationSettingsViewModel(ExtendedGatewayDTO gateway)
        {
            gatewayDTO = gateway;
            // This sets the initial visibility only. Later usage changes are handled by
            // OnVisibilityChanged.
            if (gateway.GatewayUsage == NetscalerUsage.HDX_routing_only)
            {
                IsVisible = false;
            }

            gatewayDTO.GatewayChanged += OnVisibilityChanged;
            gatewayDTO.PropertyChanged += OnGatewayPropertyChanged;
        }

        void OnVisibilityChanged(object sender, EventArgs e)
        {
            IsVisible = !(gatewayDTO.GatewayUsage == NetscalerUsage.HDX_routing_only);
            // Once the page is visible, an UsedForHDXOnly logon is switched to Domain. That way a
            // visible page always carries a logon that UpdateIsValidFlags actually validates.
            if (IsVisible && gatewayDTO.Logon == LogonType.UsedForHDXOnly)
            {
                gatewayDTO.Logon = LogonType.Domain;
            }
        }

        public ExtendedGatewayDTO GatewayDTO
        {
            get { return gatewayDTO; }
        }

        protected void UpdateHasDataFlag()
        {
            // The flag starts true and is cleared by the first missing field. That is either a 9.x
            // gateway without an IP address, or a logon other than Domain or RSA without a
            // callback URL.
            HasAllData = true;

            if ((gatewayDTO.AccessGatewayVersion == AccessGatewayVersion.Version9x) && AuthenticationSettingsValidationHelper.IsEmptyString(gatewayDTO.IPAddress))
            {
                HasAllData = false;
                return;
            }

            if ((gatewayDTO.Logon != LogonType.Domain) && (gatewayDTO.Logon != LogonType.RSA) && AuthenticationSettingsValidationHelper.IsEmptyString(gatewayDTO.CallbackURL))
            {
                HasAllData = false;
            }
        }

        public override void UpdateIsValidFlags()
        {
            // The reason and flag are reset first so an earlier failure does not linger. An
            // UsedForHDXOnly logon skips the helper entirely and stays valid.
            InvalidReason = string.Empty;
            IsValid = true;

            string invalidReason;
            if (gatewayDTO.Logon != LogonType.UsedForHDXOnly && !AuthenticationSettingsValidationHelper.ValidateGatewayAuthenticationDetails(gatewayDTO, out invalidReason))
            {
                InvalidReason = invalidReason;
                IsValid = false;
            }
        }

        public override void OnShow()
        {
        }

        public override string DisplayName
        {
            get { return Resources.AuthenticationSettingsViewModel_AuthenticationSettings_DisplayName; }
        }

        public override string TitleText
        {
            get { return Resources.AuthenticationSettingsViewModel_AuthenticationSettings_Title; }
        }

        public override string DescriptionText
        {
            get { return Resources.AuthenticationSettingsViewModel_AuthenticationSettings_Description; }
        }

        public override void SaveChanges()
        {
            Logger.TraceInfo("AuthenticationSettingsViewModel SaveChanges: [Name: {0}] [{1}]", GatewayDTO.Name, GatewayDTO.Address);

            // A 5.x gateway has its IP address cleared, its logon forced to GatewayKnows and its
            // smart card fallback cleared. Its callback URL is dropped only for an
            // AccessController deployment.
            if (gatewayDTO.AccessGatewayVersion == AccessGatewayVersion.Version5x)
            {
                if (gatewayDTO.DeploymentType == DeploymentMode.AccessController)
                {
                    gatewayDTO.CallbackURL = null;
                }
                gatewayDTO.IPAddress = string.Empty;
                gatewayDTO.Logon = LogonType.GatewayKnows;
                gatewayDTO.SmartCardFallback = LogonType.None;
            }
            else
            {
                // Every other version is stored as an Appliance deployment, so the next block
                // applies to it.
                gatewayDTO.DeploymentType = DeploymentMode.Appliance;
            }

            // For an Appliance deployment, silent authentication URLs and cluster nodes are both
            // emptied, but only when SilentAuthenticationURLs is non-null. If that list is null,
            // ClusterNodes is left untouched.
            if (gatewayDTO.DeploymentType == DeploymentMode.Appliance && gatewayDTO.SilentAuthenticationURLs != null)
            {
                if (gatewayDTO.SilentAuthenticationURLs != null)
                {
                    gatewayDTO.SilentAuthenticationURLs.Clear();
                }
                if (gatewayDTO.ClusterNodes != null)
                {
                    gatewayDTO.ClusterNodes.Clear();   
                }
            }
            // A smart card fallback is kept only when the logon itself is SmartCard.
            if (gatewayDTO.Logon != LogonType.SmartCard)
            {
                gatewayDTO.SmartCardFallback = LogonType.None;
            }

            var roamingBL = IoC.Resolve<IRoamingBL>();
            roamingBL.UpdateGateway(GatewayDTO);
        }
        private void OnGatewayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any DTO property change, whatever its name, recomputes HasAllData and marks the page
            // as modified.
            Logger.TraceInfo("AuthenticationSettingsViewModel.OnGatewayPropertyChanged - " + e.PropertyName);
            UpdateHasDataFlag();
            OnPropertyChanged("DataModified");
        }
    }
}
