namespace Obrotro.DeliveryServices.Admin.Stores.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string ManageDeliveryControllersDialog_UserMappingsNotApplicable_Text {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsNotApplicable_Text", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UserMappingsNotApplicable_Tooltip {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsNotApplicable_Tooltip", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UserMappingsNotConfigured_Text {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsNotConfigured_Text", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialogViewModel_YouMustSpecifyAtLeastOneDeliveryController {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialogViewModel_YouMustSpecifyAtLeastOneDeliveryController", resourceCulture);
            }
        }
        
        public static string ManageGatewaysDialog_Description {
            get {
                return ResourceManager.GetString("ManageGatewaysDialog_Description", resourceCulture);
            }
        }
        
        public static string ManageGatewaysDialog_ImportAction {
            get {
                return ResourceManager.GetString("ManageGatewaysDialog_ImportAction", resourceCulture);
            }
        }
        
        public static string ManageGatewaysDialog_Title {
            get {
                return ResourceManager.GetString("ManageGatewaysDialog_Title", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_AccountUpdateFailed_Exception {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_AccountUpdateFailed_Exception", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ActionDescription_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ActionDescription_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ActionDisplayName_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ActionDisplayName_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdateDescription_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdateDescription_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdateOptions_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdateOptions_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdatePluginsLabel_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdatePluginsLabel_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_HDXRealTimeEnginePlugin_Description_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_HDXRealTimeEnginePlugin_Description_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_HDXRealTimeEnginePlugin_Info_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_HDXRealTimeEnginePlugin_Info_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_OfflinePlugin_Description_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_OfflinePlugin_Description_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_OfflinePlugin_Info_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_OfflinePlugin_Info_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_OnlinePlugin_Description_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_OnlinePlugin_Description_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_SecureAccessPlugin_Description_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_SecureAccessPlugin_Description_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ObrotroUpdater_SecureAccessPlugin_Info_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ObrotroUpdater_SecureAccessPlugin_Info_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_DialogDescription_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_DialogDescription_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_DialogLabelUpdaterType_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_DialogLabelUpdaterType_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_DialogTitle_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_DialogTitle_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_DialogUpdaterLabelObrotro_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_DialogUpdaterLabelObrotro_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_DialogUpdaterLabelMerchandisingServer_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_DialogUpdaterLabelMerchandisingServer_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_DialogUpdaterLabelNone_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_DialogUpdaterLabelNone_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_MerchandisingServerHelp_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_MerchandisingServerHelp_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_MerchandisingServerLabel_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_MerchandisingServerLabel_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_MerchandisingServerOptions_Text {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_MerchandisingServerOptions_Text", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_MerchandisingServerUrlPrefix {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_MerchandisingServerUrlPrefix", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_MerchandisingServerUrlSuffix {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_MerchandisingServerUrlSuffix", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ServiceRecordUpdateFailed_Exception {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ServiceRecordUpdateFailed_Exception", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_ServiceUpdateFailed_Exception {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_ServiceUpdateFailed_Exception", resourceCulture);
            }
        }
        
        public static string ManageReceiverUpdates_YouMustEnterAValidServerName {
            get {
                return ResourceManager.GetString("ManageReceiverUpdates_YouMustEnterAValidServerName", resourceCulture);
            }
        }
        
        public static string ManageX1Site_DialogDescription {
            get {
                return ResourceManager.GetString("ManageX1Site_DialogDescription", resourceCulture);
            }
        }
        
        public static string ManageX1Site_DropDown_Description {
            get {
                return ResourceManager.GetString("ManageX1Site_DropDown_Description", resourceCulture);
            }
        }
        
        public static string ManageX1Site_DropDown_Label {
            get {
                return ResourceManager.GetString("ManageX1Site_DropDown_Label", resourceCulture);
            }
        }
        
        public static string Netscaler_Usage_Authentication_And_HDX_Routing {
            get {
                return ResourceManager.GetString("Netscaler_Usage_Authentication_And_HDX_Routing", resourceCulture);
            }
        }
        
        public static string Netscaler_Usage_Authentication_Only {
            get {
                return ResourceManager.GetString("Netscaler_Usage_Authentication_Only", resourceCulture);
            }
        }
        
        public static string Netscaler_Usage_HDX_Routing_Only {
            get {
                return ResourceManager.GetString("Netscaler_Usage_HDX_Routing_Only", resourceCulture);
            }
        }
        
        public static string NSG_Version_10_0_69_4 {
            get {
                return ResourceManager.GetString("NSG_Version_10_0_69_4", resourceCulture);
            }
        }
        
        public static string NSG_Version_5x {
            get {
                return ResourceManager.GetString("NSG_Version_5x", resourceCulture);
            }
        }
        
        public static string NSG_Version_5x1 {
            get {
                return ResourceManager.GetString("NSG_Version_5x1", resourceCulture);
            }
        }
        
        public static string NSG_Version_9x {
            get {
                return ResourceManager.GetString("NSG_Version_9x", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AddGateway_ButtonText {
            get {
                return ResourceManager.GetString("OptimalHDX_AddGateway_ButtonText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AddZone_DescriptionText {
            get {
                return ResourceManager.GetString("OptimalHDX_AddZone_DescriptionText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AddZone_TitleText {
            get {
                return ResourceManager.GetString("OptimalHDX_AddZone_TitleText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignFarms_AllFarmsAssignedError {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignFarms_AllFarmsAssignedError", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignFarms_ButtonText {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignFarms_ButtonText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignFarms_DescriptionText {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignFarms_DescriptionText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignFarms_TitleText {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignFarms_TitleText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignZones_ButtonText {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignZones_ButtonText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignZones_DescriptionText {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignZones_DescriptionText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_AssignZones_TitleText {
            get {
                return ResourceManager.GetString("OptimalHDX_AssignZones_TitleText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Column_Header_Deployment_Name_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Column_Header_Deployment_Name_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Column_Header_Enabled_On_Direct_Access_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Column_Header_Enabled_On_Direct_Access_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Column_Header_Optimal_Gateway_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Column_Header_Optimal_Gateway_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Column_Header_Zone_Name_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Column_Header_Zone_Name_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Column_Header_Zone_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Column_Header_Zone_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Common_Gateway_Option_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Common_Gateway_Option_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Description_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Description_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_EditZone_DescriptionText {
            get {
                return ResourceManager.GetString("OptimalHDX_EditZone_DescriptionText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_EditZone_TitleText {
            get {
                return ResourceManager.GetString("OptimalHDX_EditZone_TitleText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Enabled_On_Direct_Access_InfoText {
            get {
                return ResourceManager.GetString("OptimalHDX_Enabled_On_Direct_Access_InfoText", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Enabled_On_Direct_Access_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Enabled_On_Direct_Access_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Enabled_Optimal_HDX_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Enabled_Optimal_HDX_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_NotApplicable_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_NotApplicable_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_NullGateway_Tooltip_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_NullGateway_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Optimal_Gateway_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Optimal_Gateway_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Select_Gateway_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Select_Gateway_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Title_Display_Name_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Title_Display_Name_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Title_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Title_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Use_Specific_Gateway_Text {
            get {
                return ResourceManager.GetString("OptimalHDX_Use_Specific_Gateway_Text", resourceCulture);
            }
        }
        
        public static string OptimalHDX_Zones_InfoText {
            get {
                return ResourceManager.GetString("OptimalHDX_Zones_InfoText", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationControl_Platform {
            get {
                return ResourceManager.GetString("PlatformAndLocationControl_Platform", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationControl_Server {
            get {
                return ResourceManager.GetString("PlatformAndLocationControl_Server", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationControl_SSL_Relay_port {
            get {
                return ResourceManager.GetString("PlatformAndLocationControl_SSL_Relay_port", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationControl_Transport_type {
            get {
                return ResourceManager.GetString("PlatformAndLocationControl_Transport_type", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationControl_Warning_passwords_unencrypted {
            get {
                return ResourceManager.GetString("PlatformAndLocationControl_Warning_passwords_unencrypted", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationControl_XML_Service_port {
            get {
                return ResourceManager.GetString("PlatformAndLocationControl_XML_Service_port", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_DefaultFarmName {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_DefaultFarmName", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_GetIsValid_Enter_a_server {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_GetIsValid_Enter_a_server", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_GetIsValid_Enter_a_valid_server {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_GetIsValid_Enter_a_valid_server", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_GetIsValid_Enter_a_valid_SSL_Relay_port {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_GetIsValid_Enter_a_valid_SSL_Relay_port", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_GetIsValid_Enter_valid_XML_Service_port {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_GetIsValid_Enter_valid_XML_Service_port", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_GetIsValid_Invalid_characters {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_GetIsValid_Invalid_characters", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_HTTP {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_HTTP", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_HTTPS {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_HTTPS", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationViewModel_SSL_RELAY {
            get {
                return ResourceManager.GetString("PlatformAndLocationViewModel_SSL_RELAY", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationWizardPage_Description {
            get {
                return ResourceManager.GetString("PlatformAndLocationWizardPage_Description", resourceCulture);
            }
        }
        
        public static string PlatformAndLocationWizardPage_Header {
            get {
                return ResourceManager.GetString("PlatformAndLocationWizardPage_Header", resourceCulture);
            }
        }
        
        public static string ProtocolsListControl_No {
            get {
                return ResourceManager.GetString("ProtocolsListControl_No", resourceCulture);
            }
        }
        
        public static string ProtocolsListControl_Yes {
            get {
                return ResourceManager.GetString("ProtocolsListControl_Yes", resourceCulture);
            }
        }
        
        public static string RemoteAccess_EnableRemoteAccess {
            get {
                return ResourceManager.GetString("RemoteAccess_EnableRemoteAccess", resourceCulture);
            }
        }
        
        public static string RemoteAccessControl_AccessLevel_Description_Text {
            get {
                return ResourceManager.GetString("RemoteAccessControl_AccessLevel_Description_Text", resourceCulture);
            }
        }
        
        public static string RemoteAccessControl_NSGAppliance_Label_Text {
            get {
                return ResourceManager.GetString("RemoteAccessControl_NSGAppliance_Label_Text", resourceCulture);
            }
        }
        
        public static string RemoteAccessControl_NSGAppliance_Warning_Text {
            get {
                return ResourceManager.GetString("RemoteAccessControl_NSGAppliance_Warning_Text", resourceCulture);
            }
        }
        
        public static string RemoteAccessControl_NSGDefaultAppliance_Label_Text {
            get {
                return ResourceManager.GetString("RemoteAccessControl_NSGDefaultAppliance_Label_Text", resourceCulture);
            }
        }
        
        public static string RemoteAccessControl_RadioBtn_Enable_Text {
            get {
                return ResourceManager.GetString("RemoteAccessControl_RadioBtn_Enable_Text", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_DefaultGateway {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_DefaultGateway", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_ExternalBeacons {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_ExternalBeacons", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_ExternalBeacons_ListFormat {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_ExternalBeacons_ListFormat", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_ExternalBeacons_None {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_ExternalBeacons_None", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_InternalBeacon {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_InternalBeacon", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_InternalBeacon_ServiceURL {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_InternalBeacon_ServiceURL", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_InternalBeacon_UserSpecified {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_InternalBeacon_UserSpecified", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_NetScalerGateways {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_NetScalerGateways", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_NetScalerGateways_Name {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_NetScalerGateways_Name", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_NetScalerGateways_URL {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_NetScalerGateways_URL", resourceCulture);
            }
        }
        
        public static string RemoteAccessOverview_NetScalerGateways_Version {
            get {
                return ResourceManager.GetString("RemoteAccessOverview_NetScalerGateways_Version", resourceCulture);
            }
        }
        
        public static string RemoteAccessTypeDto_FullVPN_Caption {
            get {
                return ResourceManager.GetString("RemoteAccessTypeDto_FullVPN_Caption", resourceCulture);
            }
        }
        
        public static string RemoteAccessTypeDto_FullVPN_InfoText {
            get {
                return ResourceManager.GetString("RemoteAccessTypeDto_FullVPN_InfoText", resourceCulture);
            }
        }
        
        public static string RemoteAccessTypeDto_StoresOnly_Caption {
            get {
                return ResourceManager.GetString("RemoteAccessTypeDto_StoresOnly_Caption", resourceCulture);
            }
        }
        
        public static string RemoteAccessTypeTooltip_FullVPN {
            get {
                return ResourceManager.GetString("RemoteAccessTypeTooltip_FullVPN", resourceCulture);
            }
        }
        
        public static string RemoteAccessTypeTooltip_StoreOnly {
            get {
                return ResourceManager.GetString("RemoteAccessTypeTooltip_StoreOnly", resourceCulture);
            }
        }
        
        public static string RemoveGateway_ConfirmationTitleText {
            get {
                return ResourceManager.GetString("RemoveGateway_ConfirmationTitleText", resourceCulture);
            }
        }
        
        public static string RemoveGateway_NGForV5_SuffixText {
            get {
                return ResourceManager.GetString("RemoveGateway_NGForV5_SuffixText", resourceCulture);
            }
        }
        
        public static string RemoveGateway_NGInUse_DescriptionText {
            get {
                return ResourceManager.GetString("RemoveGateway_NGInUse_DescriptionText", resourceCulture);
            }
        }
        
        public static string RemoveGateway_NGInUse_MultiStore {
            get {
                return ResourceManager.GetString("RemoveGateway_NGInUse_MultiStore", resourceCulture);
            }
        }
        
        public static string RemoveGateway_NGInUse_SingleStore {
            get {
                return ResourceManager.GetString("RemoveGateway_NGInUse_SingleStore", resourceCulture);
            }
        }
        
        public static string RemoveGateway_NGNotInUse_DescriptionText {
            get {
                return ResourceManager.GetString("RemoveGateway_NGNotInUse_DescriptionText", resourceCulture);
            }
        }
        
        public static string RemoveGateway_WindowTitle {
            get {
                return ResourceManager.GetString("RemoveGateway_WindowTitle", resourceCulture);
            }
        }
        
        public static string RemoveGatewayServerDialog_Stores {
            get {
                return ResourceManager.GetString("RemoveGatewayServerDialog_Stores", resourceCulture);
            }
        }
        
        public static string RemoveService_Error_Format {
            get {
                return ResourceManager.GetString("RemoveService_Error_Format", resourceCulture);
            }
        }
        
        public static string RemoveService_Exception_Format {
            get {
                return ResourceManager.GetString("RemoveService_Exception_Format", resourceCulture);
            }
        }
        
        public static string RemoveStore_WarningDialog_Message {
            get {
                return ResourceManager.GetString("RemoveStore_WarningDialog_Message", resourceCulture);
            }
        }
        
        public static string RemoveStore_WarningDialog_Title {
            get {
                return ResourceManager.GetString("RemoveStore_WarningDialog_Title", resourceCulture);
            }
        }
        
        public static string RemoveStore_WarningDialog_WindowTitle {
            get {
                return ResourceManager.GetString("RemoveStore_WarningDialog_WindowTitle", resourceCulture);
            }
        }
        
        public static string RemoveWebSiteViewModel_OkButtonText {
            get {
                return ResourceManager.GetString("RemoveWebSiteViewModel_OkButtonText", resourceCulture);
            }
        }
        
        public static string RemoveWebSiteViewModel_ReceiverNameText_Are_you_sure_you_want_to_remove_the_site {
            get {
                return ResourceManager.GetString("RemoveWebSiteViewModel_ReceiverNameText_Are_you_sure_you_want_to_remove_the_site", resourceCulture);
            }
        }
        
        public static string RemoveWebSiteViewModel_ReceiverNameText_Users_will_no_longer_access_the_site {
            get {
                return ResourceManager.GetString("RemoveWebSiteViewModel_ReceiverNameText_Users_will_no_longer_access_the_site", resourceCulture);
            }
        }
        
        public static string RemoveWebSiteViewModel_TitleText {
            get {
                return ResourceManager.GetString("RemoveWebSiteViewModel_TitleText", resourceCulture);
            }
        }
        
        public static string RepairStoreService_OkText {
            get {
                return ResourceManager.GetString("RepairStoreService_OkText", resourceCulture);
            }
        }
        
        public static string ResourcesDesigner_Access {
            get {
                return ResourceManager.GetString("ResourcesDesigner_Access", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_Address {
            get {
                return ResourceManager.GetString("SecureAccessControl_Address", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_AddServerButton_Add {
            get {
                return ResourceManager.GetString("SecureAccessControl_AddServerButton_Add", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_EditServerButton_Edit {
            get {
                return ResourceManager.GetString("SecureAccessControl_EditServerButton_Edit", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_Manage_Secure_Access {
            get {
                return ResourceManager.GetString("SecureAccessControl_Manage_Secure_Access", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_Port {
            get {
                return ResourceManager.GetString("SecureAccessControl_Port", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_RemoveServerButton_Remove {
            get {
                return ResourceManager.GetString("SecureAccessControl_RemoveServerButton_Remove", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_Secure_traffic_with_Access_Gateway {
            get {
                return ResourceManager.GetString("SecureAccessControl_Secure_traffic_with_Access_Gateway", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_STA_URLs {
            get {
                return ResourceManager.GetString("SecureAccessControl_STA_URLs", resourceCulture);
            }
        }
        
        public static string SecureAccessControl_use_these_settings_to_secure_traffic {
            get {
                return ResourceManager.GetString("SecureAccessControl_use_these_settings_to_secure_traffic", resourceCulture);
            }
        }
        
        public static string SecureAccessViewModel_ValidateInternal_Enter_a_fully_qualified_name_for_the_Access_Gateway_server {
            get {
                return ResourceManager.GetString("SecureAccessViewModel_ValidateInternal_Enter_a_fully_qualified_name_for_the_Access_Gateway_server", resourceCulture);
            }
        }
        
        public static string SecureAccessViewModel_ValidateInternal_Enter_a_valid_port_number {
            get {
                return ResourceManager.GetString("SecureAccessViewModel_ValidateInternal_Enter_a_valid_port_number", resourceCulture);
            }
        }
        
        public static string SecureAccessViewModel_ValidateInternal_Enter_an_STA_URL {
            get {
                return ResourceManager.GetString("SecureAccessViewModel_ValidateInternal_Enter_an_STA_URL", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityControl_BypassFailedHours_Tooltips {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_BypassFailedHours_Tooltips", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityControl_BypassFailedMinutes_Tooltips {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_BypassFailedMinutes_Tooltips", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityControl_BypassFailedSeconds_Tooltips {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_BypassFailedSeconds_Tooltips", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_BypassSTADuration_Label {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_BypassSTADuration_Label", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_Hours_Label {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_Hours_Label", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityControl_LoadBalanceMultipleSTA {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_LoadBalanceMultipleSTA", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_Minutes_Label {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_Minutes_Label", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_RequestTicketFromTwoSTA {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_RequestTicketFromTwoSTA", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_RequestTicketFromTwoSTA_Tooltip {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_RequestTicketFromTwoSTA_Tooltip", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_Seconds_Label {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_Seconds_Label", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityControl_SecureTicketAuthorityURLS_Description {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_SecureTicketAuthorityURLS_Description", resourceCulture);
            }
        }
        
        public static string SecureTicketAuthorityControl_STA_Urls {
            get {
                return ResourceManager.GetString("SecureTicketAuthorityControl_STA_Urls", resourceCulture);
            }
        }
    }
}
