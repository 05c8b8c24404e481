namespace Obrotro.DeliveryServices.Admin.Stores.Properties {
    public partial class Resources {
        
        public static string WizardPageDeliveryControllers_Description {
            get {
                return ResourceManager.GetString("WizardPageDeliveryControllers_Description", resourceCulture);
            }
        }
        
        public static string WizardPageDeliveryControllers_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageDeliveryControllers_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageDeliveryControllers_Enter_a_valid_delivery_controller {
            get {
                return ResourceManager.GetString("WizardPageDeliveryControllers_Enter_a_valid_delivery_controller", resourceCulture);
            }
        }
        
        public static string WizardPageDeliveryControllers_Title {
            get {
                return ResourceManager.GetString("WizardPageDeliveryControllers_Title", resourceCulture);
            }
        }
        
        public static string WizardPageFarm_Farm_name {
            get {
                return ResourceManager.GetString("WizardPageFarm_Farm_name", resourceCulture);
            }
        }
        
        public static string WizardPageFarm_Specify_server_details {
            get {
                return ResourceManager.GetString("WizardPageFarm_Specify_server_details", resourceCulture);
            }
        }
        
        public static string WizardPageFarm_Specify_Server_Farm {
            get {
                return ResourceManager.GetString("WizardPageFarm_Specify_Server_Farm", resourceCulture);
            }
        }
        
        public static string WizardPageFTUStoreName_CreateUnauthenticatedStore {
            get {
                return ResourceManager.GetString("WizardPageFTUStoreName_CreateUnauthenticatedStore", resourceCulture);
            }
        }
        
        public static string WizardPageFTUStoreName_WantAnUnauthenticatedStore {
            get {
                return ResourceManager.GetString("WizardPageFTUStoreName_WantAnUnauthenticatedStore", resourceCulture);
            }
        }
        
        public static string WizardPageGeneralSettings_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageGeneralSettings_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_Browser {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_Browser", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_Obrotro {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_Obrotro", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_Description {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_Description", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_EndUser {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_EndUser", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_PNAgent {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_PNAgent", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_Receiver {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_Receiver", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_ReceiverWebSite {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_ReceiverWebSite", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_Store {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_Store", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_StoreUrl {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_StoreUrl", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_Title {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_Title", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStarted_XenAppServicesUrl {
            get {
                return ResourceManager.GetString("WizardPageGettingStarted_XenAppServicesUrl", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStartedWebReceiver_Description {
            get {
                return ResourceManager.GetString("WizardPageGettingStartedWebReceiver_Description", resourceCulture);
            }
        }
        
        public static string WizardPageGettingStartedWebReceiver_Summary {
            get {
                return ResourceManager.GetString("WizardPageGettingStartedWebReceiver_Summary", resourceCulture);
            }
        }
        
        public static string WizardPageGoToMeeting_Try_it_Free {
            get {
                return ResourceManager.GetString("WizardPageGoToMeeting_Try_it_Free", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_AccessGateways {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_AccessGateways", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_AtLeastOneGatewayMustBeSelected {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_AtLeastOneGatewayMustBeSelected", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_DefaultGateway {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_DefaultGateway", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_Description {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_Description", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_RemoteAccess {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_RemoteAccess", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_RemoteAccessTitle {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_RemoteAccessTitle", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_SpecifyGatewayServers {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_SpecifyGatewayServers", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_Title {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_Title", resourceCulture);
            }
        }
        
        public static string WizardPageRemoteAccess_WarningEnablingAGPassThrough {
            get {
                return ResourceManager.GetString("WizardPageRemoteAccess_WarningEnablingAGPassThrough", resourceCulture);
            }
        }
        
        public static string WizardPageSecureTicketAuthority_ByPassDurationValidationErrorMessage {
            get {
                return ResourceManager.GetString("WizardPageSecureTicketAuthority_ByPassDurationValidationErrorMessage", resourceCulture);
            }
        }
        
        public static string WizardPageSecureTicketAuthority_DescriptionText {
            get {
                return ResourceManager.GetString("WizardPageSecureTicketAuthority_DescriptionText", resourceCulture);
            }
        }
        
        public static string WizardPageSecureTicketAuthority_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageSecureTicketAuthority_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageSecureTicketAuthority_NoStas_Error {
            get {
                return ResourceManager.GetString("WizardPageSecureTicketAuthority_NoStas_Error", resourceCulture);
            }
        }
        
        public static string WizardPageSecureTicketAuthority_OnlyOneStaAndLoadBalancing_Error {
            get {
                return ResourceManager.GetString("WizardPageSecureTicketAuthority_OnlyOneStaAndLoadBalancing_Error", resourceCulture);
            }
        }
        
        public static string WizardPageSecureTicketAuthority_TitleText {
            get {
                return ResourceManager.GetString("WizardPageSecureTicketAuthority_TitleText", resourceCulture);
            }
        }
        
        public static string WizardPageSilentAuthentication_DescriptionText {
            get {
                return ResourceManager.GetString("WizardPageSilentAuthentication_DescriptionText", resourceCulture);
            }
        }
        
        public static string WizardPageSilentAuthentication_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageSilentAuthentication_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageSilentAuthentication_TitleText {
            get {
                return ResourceManager.GetString("WizardPageSilentAuthentication_TitleText", resourceCulture);
            }
        }
        
        public static string WizardPageSiteExperience_Assistive_Text {
            get {
                return ResourceManager.GetString("WizardPageSiteExperience_Assistive_Text", resourceCulture);
            }
        }
        
        public static string WizardPageSiteExperience_Title {
            get {
                return ResourceManager.GetString("WizardPageSiteExperience_Title", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageStoreName_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_SetDefaultWebSite_ChkBox_Description {
            get {
                return ResourceManager.GetString("WizardPageStoreName_SetDefaultWebSite_ChkBox_Description", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_SetDefaultWebSite_ChkBox_Text {
            get {
                return ResourceManager.GetString("WizardPageStoreName_SetDefaultWebSite_ChkBox_Text", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_SetDefaultWebSite_SectionHeader_Text {
            get {
                return ResourceManager.GetString("WizardPageStoreName_SetDefaultWebSite_SectionHeader_Text", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_SettingsCannotBeChanged {
            get {
                return ResourceManager.GetString("WizardPageStoreName_SettingsCannotBeChanged", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_StoreName_Description_Text {
            get {
                return ResourceManager.GetString("WizardPageStoreName_StoreName_Description_Text", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_StoreName_Label {
            get {
                return ResourceManager.GetString("WizardPageStoreName_StoreName_Label", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_UnauthenticatedStore_ChkBox_Description {
            get {
                return ResourceManager.GetString("WizardPageStoreName_UnauthenticatedStore_ChkBox_Description", resourceCulture);
            }
        }
        
        public static string WizardPageStoreName_UnauthenticatedStore_ChkBox_Text {
            get {
                return ResourceManager.GetString("WizardPageStoreName_UnauthenticatedStore_ChkBox_Text", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_Assistive_Text {
            get {
                return ResourceManager.GetString("WizardPageStoreService_Assistive_Text", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_BaseUrl {
            get {
                return ResourceManager.GetString("WizardPageStoreService_BaseUrl", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageStoreService_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_SetDefaultSite {
            get {
                return ResourceManager.GetString("WizardPageStoreService_SetDefaultSite", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_Store {
            get {
                return ResourceManager.GetString("WizardPageStoreService_Store", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_Store_Service {
            get {
                return ResourceManager.GetString("WizardPageStoreService_Store_Service", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_Store_URL {
            get {
                return ResourceManager.GetString("WizardPageStoreService_Store_URL", resourceCulture);
            }
        }
        
        public static string WizardPageStoreService_WebsitePath {
            get {
                return ResourceManager.GetString("WizardPageStoreService_WebsitePath", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_AddBeaconPoints {
            get {
                return ResourceManager.GetString("WizardPageSummary_AddBeaconPoints", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_AddMoreServers {
            get {
                return ResourceManager.GetString("WizardPageSummary_AddMoreServers", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_AssignGatewayToStores {
            get {
                return ResourceManager.GetString("WizardPageSummary_AssignGatewayToStores", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_AuthenticationMethods {
            get {
                return ResourceManager.GetString("WizardPageSummary_AuthenticationMethods", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_BeaconsAreRequiredBecause {
            get {
                return ResourceManager.GetString("WizardPageSummary_BeaconsAreRequiredBecause", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_CreateAWebSite {
            get {
                return ResourceManager.GetString("WizardPageSummary_CreateAWebSite", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageSummary_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_EnhanceAvailability {
            get {
                return ResourceManager.GetString("WizardPageSummary_EnhanceAvailability", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_EnhanceReliability {
            get {
                return ResourceManager.GetString("WizardPageSummary_EnhanceReliability", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_ExportProvisioningFile {
            get {
                return ResourceManager.GetString("WizardPageSummary_ExportProvisioningFile", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_GatewayAdded {
            get {
                return ResourceManager.GetString("WizardPageSummary_GatewayAdded", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_GatewayAddedSuccessfully {
            get {
                return ResourceManager.GetString("WizardPageSummary_GatewayAddedSuccessfully", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_ManageBeaconsError {
            get {
                return ResourceManager.GetString("WizardPageSummary_ManageBeaconsError", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_MaximizeAvailability {
            get {
                return ResourceManager.GetString("WizardPageSummary_MaximizeAvailability", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_OnBrowser {
            get {
                return ResourceManager.GetString("WizardPageSummary_OnBrowser", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_OnReceiver {
            get {
                return ResourceManager.GetString("WizardPageSummary_OnReceiver", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_ReceiverUpdatesEnabled {
            get {
                return ResourceManager.GetString("WizardPageSummary_ReceiverUpdatesEnabled", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_RemoteAccess {
            get {
                return ResourceManager.GetString("WizardPageSummary_RemoteAccess", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_RemoteAccessNone {
            get {
                return ResourceManager.GetString("WizardPageSummary_RemoteAccessNone", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_RemoteDisabled {
            get {
                return ResourceManager.GetString("WizardPageSummary_RemoteDisabled", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_RemoteFullVpn {
            get {
                return ResourceManager.GetString("WizardPageSummary_RemoteFullVpn", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_RemoteNoVpn {
            get {
                return ResourceManager.GetString("WizardPageSummary_RemoteNoVpn", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_SelectStores {
            get {
                return ResourceManager.GetString("WizardPageSummary_SelectStores", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_SetupIsComplete {
            get {
                return ResourceManager.GetString("WizardPageSummary_SetupIsComplete", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_SiteCreatedSuccessfully {
            get {
                return ResourceManager.GetString("WizardPageSummary_SiteCreatedSuccessfully", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_SiteLink {
            get {
                return ResourceManager.GetString("WizardPageSummary_SiteLink", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_StoreAvailable {
            get {
                return ResourceManager.GetString("WizardPageSummary_StoreAvailable", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_StoreCreatedSuccessfully {
            get {
                return ResourceManager.GetString("WizardPageSummary_StoreCreatedSuccessfully", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_StoreDetails {
            get {
                return ResourceManager.GetString("WizardPageSummary_StoreDetails", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_StoreIsReady {
            get {
                return ResourceManager.GetString("WizardPageSummary_StoreIsReady", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_StoreName {
            get {
                return ResourceManager.GetString("WizardPageSummary_StoreName", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_StoreSuccessfullyCreated {
            get {
                return ResourceManager.GetString("WizardPageSummary_StoreSuccessfullyCreated", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_TestSite {
            get {
                return ResourceManager.GetString("WizardPageSummary_TestSite", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_Title {
            get {
                return ResourceManager.GetString("WizardPageSummary_Title", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_TryOutStore {
            get {
                return ResourceManager.GetString("WizardPageSummary_TryOutStore", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_TryOutTheSite {
            get {
                return ResourceManager.GetString("WizardPageSummary_TryOutTheSite", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_UnauthenticatedStore_AppAccess {
            get {
                return ResourceManager.GetString("WizardPageSummary_UnauthenticatedStore_AppAccess", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_UnauthenticatedStore_AppAccessDescription {
            get {
                return ResourceManager.GetString("WizardPageSummary_UnauthenticatedStore_AppAccessDescription", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_UnauthenticatedStore_SetupIsComplete {
            get {
                return ResourceManager.GetString("WizardPageSummary_UnauthenticatedStore_SetupIsComplete", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_UnauthenticatedStoreWebSiteCreated {
            get {
                return ResourceManager.GetString("WizardPageSummary_UnauthenticatedStoreWebSiteCreated", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_UpdatesAreCheckedAndDownloaded {
            get {
                return ResourceManager.GetString("WizardPageSummary_UpdatesAreCheckedAndDownloaded", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_UseEmailAddressForDiscovery {
            get {
                return ResourceManager.GetString("WizardPageSummary_UseEmailAddressForDiscovery", resourceCulture);
            }
        }
        
        public static string WizardPageSummary_WebSiteCreated {
            get {
                return ResourceManager.GetString("WizardPageSummary_WebSiteCreated", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedDeliveryControllers_HintText {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedDeliveryControllers_HintText", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedStoreInformation_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedStoreInformation_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedStoreInformation_Header {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedStoreInformation_Header", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedStoreInformation_InformationText1 {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedStoreInformation_InformationText1", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedStoreInformation_InformationText2 {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedStoreInformation_InformationText2", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedStoreName_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedStoreName_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageUnauthenticatedStoreName_Name {
            get {
                return ResourceManager.GetString("WizardPageUnauthenticatedStoreName_Name", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServices_Enable_Checkbox_Text {
            get {
                return ResourceManager.GetString("WizardPageXenAppServices_Enable_Checkbox_Text", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServices_MakeDefault_Checkbox_Text {
            get {
                return ResourceManager.GetString("WizardPageXenAppServices_MakeDefault_Checkbox_Text", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServices_MakeDefault_Description_Text {
            get {
                return ResourceManager.GetString("WizardPageXenAppServices_MakeDefault_Description_Text", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServices_URL_Label {
            get {
                return ResourceManager.GetString("WizardPageXenAppServices_URL_Label", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServicesUrl_DefaultStore_WarningText {
            get {
                return ResourceManager.GetString("WizardPageXenAppServicesUrl_DefaultStore_WarningText", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServicesUrl_DescriptionText {
            get {
                return ResourceManager.GetString("WizardPageXenAppServicesUrl_DescriptionText", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServicesUrl_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageXenAppServicesUrl_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageXenAppServicesUrl_TitleText {
            get {
                return ResourceManager.GetString("WizardPageXenAppServicesUrl_TitleText", resourceCulture);
            }
        }
        
        public static string WizardPageXmlServiceViewModel_DescriptionText {
            get {
                return ResourceManager.GetString("WizardPageXmlServiceViewModel_DescriptionText", resourceCulture);
            }
        }
        
        public static string WizardPageXmlServiceViewModel_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageXmlServiceViewModel_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageXmlServiceViewModel_Title {
            get {
                return ResourceManager.GetString("WizardPageXmlServiceViewModel_Title", resourceCulture);
            }
        }
        
        public static string WizardProgressText {
            get {
                return ResourceManager.GetString("WizardProgressText", resourceCulture);
            }
        }
        
        public static string Accessibility_BeaconAddress {
            get {
                return ResourceManager.GetString("Accessibility_BeaconAddress", resourceCulture);
            }
        }
        
        public static string Accessibility_STAUrl {
            get {
                return ResourceManager.GetString("Accessibility_STAUrl", resourceCulture);
            }
        }
        
        public static string Accessibility_STASecret {
            get {
                return ResourceManager.GetString("Accessibility_STASecret", resourceCulture);
            }
        }
        
        public static string Accessibility_GatewayName {
            get {
                return ResourceManager.GetString("Accessibility_GatewayName", resourceCulture);
            }
        }
        
        public static string Accessibility_GatewayUrl {
            get {
                return ResourceManager.GetString("Accessibility_GatewayUrl", resourceCulture);
            }
        }
        
        public static string Accessibility_GatewayVServerIP {
            get {
                return ResourceManager.GetString("Accessibility_GatewayVServerIP", resourceCulture);
            }
        }
        
        public static string Accessibility_GatewayCallbackUrl {
            get {
                return ResourceManager.GetString("Accessibility_GatewayCallbackUrl", resourceCulture);
            }
        }
        
        public static string Accessibility_StoreName {
            get {
                return ResourceManager.GetString("Accessibility_StoreName", resourceCulture);
            }
        }
        
        public static string Accessibility_AggregateControllers {
            get {
                return ResourceManager.GetString("Accessibility_AggregateControllers", resourceCulture);
            }
        }
        
        public static string Accessibility_DoNotAggregateControllers {
            get {
                return ResourceManager.GetString("Accessibility_DoNotAggregateControllers", resourceCulture);
            }
        }
        
        public static string Accessibility_DisplayName {
            get {
                return ResourceManager.GetString("Accessibility_DisplayName", resourceCulture);
            }
        }
        
        public static string Accessibility_SecurityIdentifiers {
            get {
                return ResourceManager.GetString("Accessibility_SecurityIdentifiers", resourceCulture);
            }
        }
        
        public static string Accessibility_BeforeLogonLogoIcon {
            get {
                return ResourceManager.GetString("Accessibility_BeforeLogonLogoIcon", resourceCulture);
            }
        }
        
        public static string Accessibility_PostLogonLogoIcon {
            get {
                return ResourceManager.GetString("Accessibility_PostLogonLogoIcon", resourceCulture);
            }
        }
        
        public static string Accessibility_Advanced {
            get {
                return ResourceManager.GetString("Accessibility_Advanced", resourceCulture);
            }
        }
    }
}
