namespace Obrotro.DeliveryServices.Admin.Stores.Properties {
    public partial class Resources {
        
        public static string StoresFormView_HideStore_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_HideStore_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageAuthenticationMethods_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ManageAuthenticationMethods_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageAuthenticationMethods_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ManageAuthenticationMethods_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageDeliveryControllers_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ManageDeliveryControllers_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageDeliveryControllers_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ManageDeliveryControllers_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageReceiverForWeb_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ManageReceiverForWeb_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageReceiverForWeb_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ManageReceiverForWeb_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageX1Site_ActionText {
            get {
                return ResourceManager.GetString("StoresFormView_ManageX1Site_ActionText", resourceCulture);
            }
        }
        
        public static string StoresFormView_ManageX1Site_DialogTitle {
            get {
                return ResourceManager.GetString("StoresFormView_ManageX1Site_DialogTitle", resourceCulture);
            }
        }
        
        public static string StoresFormView_RemoveStore_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_RemoveStore_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_RemoveStore_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_RemoveStore_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_RemoveStore_Error {
            get {
                return ResourceManager.GetString("StoresFormView_RemoveStore_Error", resourceCulture);
            }
        }
        
        public static string StoresFormView_RemoveStore_Progress {
            get {
                return ResourceManager.GetString("StoresFormView_RemoveStore_Progress", resourceCulture);
            }
        }
        
        public static string StoresListControl_Authenticated {
            get {
                return ResourceManager.GetString("StoresListControl_Authenticated", resourceCulture);
            }
        }
        
        public static string StoresListControl_Copy_URL {
            get {
                return ResourceManager.GetString("StoresListControl_Copy_URL", resourceCulture);
            }
        }
        
        public static string StoresListControl_Name {
            get {
                return ResourceManager.GetString("StoresListControl_Name", resourceCulture);
            }
        }
        
        public static string StoresNode_Create_Unauthenticated_Store {
            get {
                return ResourceManager.GetString("StoresNode_Create_Unauthenticated_Store", resourceCulture);
            }
        }
        
        public static string StoresNode_Create_Unauthenticated_Store_Description {
            get {
                return ResourceManager.GetString("StoresNode_Create_Unauthenticated_Store_Description", resourceCulture);
            }
        }
        
        public static string StoresNode_CreateStore_ActionDescription {
            get {
                return ResourceManager.GetString("StoresNode_CreateStore_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresNode_CreateStore_ActionName {
            get {
                return ResourceManager.GetString("StoresNode_CreateStore_ActionName", resourceCulture);
            }
        }
        
        public static string StoresNode_DisplayName {
            get {
                return ResourceManager.GetString("StoresNode_DisplayName", resourceCulture);
            }
        }
        
        public static string StoresNode_ExportAllProvisioningFile_ActionDescription {
            get {
                return ResourceManager.GetString("StoresNode_ExportAllProvisioningFile_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresNode_ExportAllProvisioningFile_ActionName {
            get {
                return ResourceManager.GetString("StoresNode_ExportAllProvisioningFile_ActionName", resourceCulture);
            }
        }
        
        public static string StoresNode_InvalidGateway_Appliance_Bad_Address {
            get {
                return ResourceManager.GetString("StoresNode_InvalidGateway_Appliance_Bad_Address", resourceCulture);
            }
        }
        
        public static string StoresNode_InvalidGateway_NoHostnames {
            get {
                return ResourceManager.GetString("StoresNode_InvalidGateway_NoHostnames", resourceCulture);
            }
        }
        
        public static string StoresNode_InvalidGateway_NoStaUrls {
            get {
                return ResourceManager.GetString("StoresNode_InvalidGateway_NoStaUrls", resourceCulture);
            }
        }
        
        public static string StoresNode_ManageBeacons_ActionDescription {
            get {
                return ResourceManager.GetString("StoresNode_ManageBeacons_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresNode_ManageBeacons_ActionName {
            get {
                return ResourceManager.GetString("StoresNode_ManageBeacons_ActionName", resourceCulture);
            }
        }
        
        public static string StoresNode_ManageGateways_ActionDescription {
            get {
                return ResourceManager.GetString("StoresNode_ManageGateways_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresNode_ManageGateways_ActionName {
            get {
                return ResourceManager.GetString("StoresNode_ManageGateways_ActionName", resourceCulture);
            }
        }
        
        public static string StoresNode_SetDefaultIISSite_ActionDescription {
            get {
                return ResourceManager.GetString("StoresNode_SetDefaultIISSite_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresNode_SetDefaultIISSite_ActionName {
            get {
                return ResourceManager.GetString("StoresNode_SetDefaultIISSite_ActionName", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildApplicationSyncronizationSummary_Always {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildApplicationSyncronizationSummary_Always", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildApplicationSyncronizationSummary_Never {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildApplicationSyncronizationSummary_Never", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildAuthenticationLocationSummary_Authentication_Location {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildAuthenticationLocationSummary_Authentication_Location", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildAuthenticationPointsSummary_Authentication_Points {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildAuthenticationPointsSummary_Authentication_Points", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildGoToMeetingSummary_Obrotro_Online_Integration {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildGoToMeetingSummary_Obrotro_Online_Integration", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildGoToMeetingSummary_GoToMeeting {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildGoToMeetingSummary_GoToMeeting", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildGoToMeetingSummary_GoToTraining {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildGoToMeetingSummary_GoToTraining", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildGoToMeetingSummary_GoToWebinar {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildGoToMeetingSummary_GoToWebinar", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildGoToMeetingSummary_Off {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildGoToMeetingSummary_Off", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildGoToMeetingSummary_Separator {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildGoToMeetingSummary_Separator", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildServerFarmSummary_Server_Farm {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildServerFarmSummary_Server_Farm", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_BuildStoreLocationSummary_Store_Location {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_BuildStoreLocationSummary_Store_Location", resourceCulture);
            }
        }
        
        public static string StoresReviewSettingsViewModel_ReviewSettings_Stores_service_settings {
            get {
                return ResourceManager.GetString("StoresReviewSettingsViewModel_ReviewSettings_Stores_service_settings", resourceCulture);
            }
        }
        
        public static string StoreSubscriptionEnabled_No {
            get {
                return ResourceManager.GetString("StoreSubscriptionEnabled_No", resourceCulture);
            }
        }
        
        public static string StoreSubscriptionEnabled_Yes {
            get {
                return ResourceManager.GetString("StoreSubscriptionEnabled_Yes", resourceCulture);
            }
        }
        
        public static string StoreSummary_DeliveryController_Name {
            get {
                return ResourceManager.GetString("StoreSummary_DeliveryController_Name", resourceCulture);
            }
        }
        
        public static string StoreSummary_DeliveryController_Servers {
            get {
                return ResourceManager.GetString("StoreSummary_DeliveryController_Servers", resourceCulture);
            }
        }
        
        public static string StoreSummary_DeliveryController_Type {
            get {
                return ResourceManager.GetString("StoreSummary_DeliveryController_Type", resourceCulture);
            }
        }
        
        public static string StoreSummary_DeliveryControllersTab_Header {
            get {
                return ResourceManager.GetString("StoreSummary_DeliveryControllersTab_Header", resourceCulture);
            }
        }
        
        public static string StoreSummary_DetailsTab_Header {
            get {
                return ResourceManager.GetString("StoreSummary_DetailsTab_Header", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebSite_AuthenticationMethods {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebSite_AuthenticationMethods", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebSite_CopyLink_Header {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebSite_CopyLink_Header", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebSite_HTML5Unset {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebSite_HTML5Unset", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebSite_Html5Version {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebSite_Html5Version", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebSite_SiteExperience {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebSite_SiteExperience", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebSite_Url {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebSite_Url", resourceCulture);
            }
        }
        
        public static string StoreSummary_ReceiverForWebTab_Header {
            get {
                return ResourceManager.GetString("StoreSummary_ReceiverForWebTab_Header", resourceCulture);
            }
        }
        
        public static string StoreSummary_RemoteAccessTab_Header {
            get {
                return ResourceManager.GetString("StoreSummary_RemoteAccessTab_Header", resourceCulture);
            }
        }
        
        public static string StoreUrlViewModel_InvalidWebsitePath {
            get {
                return ResourceManager.GetString("StoreUrlViewModel_InvalidWebsitePath", resourceCulture);
            }
        }
        
        public static string StoreUrlViewModel_RemoteStoreName_Default {
            get {
                return ResourceManager.GetString("StoreUrlViewModel_RemoteStoreName_Default", resourceCulture);
            }
        }
        
        public static string StoreUrlViewModel_WebSitePathInUse {
            get {
                return ResourceManager.GetString("StoreUrlViewModel_WebSitePathInUse", resourceCulture);
            }
        }
        
        public static string StoreViewModel_Grid_Access {
            get {
                return ResourceManager.GetString("StoreViewModel_Grid_Access", resourceCulture);
            }
        }
        
        public static string StoreViewModel_Grid_SubscriptionEnabled {
            get {
                return ResourceManager.GetString("StoreViewModel_Grid_SubscriptionEnabled", resourceCulture);
            }
        }
        
        public static string SummaryItem_Advertised {
            get {
                return ResourceManager.GetString("SummaryItem_Advertised", resourceCulture);
            }
        }
        
        public static string SummaryItem_AdvertisedNo {
            get {
                return ResourceManager.GetString("SummaryItem_AdvertisedNo", resourceCulture);
            }
        }
        
        public static string SummaryItem_AdvertisedYes {
            get {
                return ResourceManager.GetString("SummaryItem_AdvertisedYes", resourceCulture);
            }
        }
        
        public static string UnauthenticatedStoreServiceLocationViewModel_Description {
            get {
                return ResourceManager.GetString("UnauthenticatedStoreServiceLocationViewModel_Description", resourceCulture);
            }
        }
        
        public static string UnauthenticatedStoreServiceLocationViewModel_Header {
            get {
                return ResourceManager.GetString("UnauthenticatedStoreServiceLocationViewModel_Header", resourceCulture);
            }
        }
        
        public static string UserFarmMappingPropertyPages_Title {
            get {
                return ResourceManager.GetString("UserFarmMappingPropertyPages_Title", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsClearCommand_MessageBox_Title {
            get {
                return ResourceManager.GetString("UserFarmMappingsClearCommand_MessageBox_Title", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsClearCommand_MessageBox_Warning_Message {
            get {
                return ResourceManager.GetString("UserFarmMappingsClearCommand_MessageBox_Warning_Message", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsClearCommand_MessageBox_Warning_Title {
            get {
                return ResourceManager.GetString("UserFarmMappingsClearCommand_MessageBox_Warning_Title", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_AggregationCommandText {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_AggregationCommandText", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_AggregationDescription {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_AggregationDescription", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_Description {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_Description", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_RequireUserMapping_InvalidReasonText {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_RequireUserMapping_InvalidReasonText", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_Title {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_Title", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_TooComplexToEditDueToBackupFarms_Error {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_TooComplexToEditDueToBackupFarms_Error", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_TooComplexToEditDueToFarmsInDifferingAggregationStates_Error {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_TooComplexToEditDueToFarmsInDifferingAggregationStates_Error", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_TooComplexToEditDueToFarmsInDifferingStates_Error {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_TooComplexToEditDueToFarmsInDifferingStates_Error", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_TooComplexToEditDueToMultipleAggregationGroups_Error {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_TooComplexToEditDueToMultipleAggregationGroups_Error", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_TooComplexToEditDueToUfmMultipleEfsFarms_Error {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_TooComplexToEditDueToUfmMultipleEfsFarms_Error", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_UserMapping_NoAggregation {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_UserMapping_NoAggregation", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_UserMapping_NoMappings {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_UserMapping_NoMappings", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_UserMappingCommandText {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_UserMappingCommandText", resourceCulture);
            }
        }
        
        public static string UserFarmMappingsDialog_UserMappingDescription {
            get {
                return ResourceManager.GetString("UserFarmMappingsDialog_UserMappingDescription", resourceCulture);
            }
        }
        
        public static string UserFarmMappingWizard_Title {
            get {
                return ResourceManager.GetString("UserFarmMappingWizard_Title", resourceCulture);
            }
        }
        
        public static string UserMappingPage_Description {
            get {
                return ResourceManager.GetString("UserMappingPage_Description", resourceCulture);
            }
        }
        
        public static string UserMappingPage_DisplayName {
            get {
                return ResourceManager.GetString("UserMappingPage_DisplayName", resourceCulture);
            }
        }
        
        public static string UserMappingPage_Title {
            get {
                return ResourceManager.GetString("UserMappingPage_Title", resourceCulture);
            }
        }
        
        public static string UserMappingsControl_ColumnHeader_Controllers {
            get {
                return ResourceManager.GetString("UserMappingsControl_ColumnHeader_Controllers", resourceCulture);
            }
        }
        
        public static string UserMappingsControl_ColumnHeader_UserGroups {
            get {
                return ResourceManager.GetString("UserMappingsControl_ColumnHeader_UserGroups", resourceCulture);
            }
        }
        
        public static string UsersControl_AddButton_Text {
            get {
                return ResourceManager.GetString("UsersControl_AddButton_Text", resourceCulture);
            }
        }
        
        public static string UsersControl_ColumnHeader {
            get {
                return ResourceManager.GetString("UsersControl_ColumnHeader", resourceCulture);
            }
        }
        
        public static string UsersControl_EveryoneRadioButton_Text {
            get {
                return ResourceManager.GetString("UsersControl_EveryoneRadioButton_Text", resourceCulture);
            }
        }
        
        public static string UsersControl_GroupsRadioButton_Text {
            get {
                return ResourceManager.GetString("UsersControl_GroupsRadioButton_Text", resourceCulture);
            }
        }
        
        public static string UsersControl_HasUserMapping_InfoText {
            get {
                return ResourceManager.GetString("UsersControl_HasUserMapping_InfoText", resourceCulture);
            }
        }
        
        public static string UsersControl_MultiGroup_InfoText {
            get {
                return ResourceManager.GetString("UsersControl_MultiGroup_InfoText", resourceCulture);
            }
        }
        
        public static string UsersControl_RemoveButton_Text {
            get {
                return ResourceManager.GetString("UsersControl_RemoveButton_Text", resourceCulture);
            }
        }
        
        public static string UsersControl_SpecifyAUserGroup {
            get {
                return ResourceManager.GetString("UsersControl_SpecifyAUserGroup", resourceCulture);
            }
        }
        
        public static string UsersControl_ViewButton_Text {
            get {
                return ResourceManager.GetString("UsersControl_ViewButton_Text", resourceCulture);
            }
        }
        
        public static string ViewAggregationGroupsCommand_CloseButton_Text {
            get {
                return ResourceManager.GetString("ViewAggregationGroupsCommand_CloseButton_Text", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_Description {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_Description", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_Description_Hostname {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_Description_Hostname", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_Description_Port {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_Description_Port", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_UrlHelpText {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_UrlHelpText", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_UrlLabel {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_AddEditTrustedUrlDialog_UrlLabel", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_AddTrustedUrlDialog_WindowTitle {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_AddTrustedUrlDialog_WindowTitle", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_EditTrustedUrlDialog_WindowTitle {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_EditTrustedUrlDialog_WindowTitle", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_Page_Description {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_Page_Description", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_Page_Name {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_Page_Name", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcuts_Page_WindowTitle {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcuts_Page_WindowTitle", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsControl_Security_Warning {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsControl_Security_Warning", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsControl_Step1 {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsControl_Step1", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsControl_Step1_Text {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsControl_Step1_Text", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsControl_Step2 {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsControl_Step2", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsControl_Website_Label {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsControl_Website_Label", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsDialog_GetAppLink {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsDialog_GetAppLink", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsDialog_SavePrompt_Message {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsDialog_SavePrompt_Message", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsDialog_SavePrompt_OkText {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsDialog_SavePrompt_OkText", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsDialog_SavePrompt_WindowTitle {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsDialog_SavePrompt_WindowTitle", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsDialog_SpecifyWebSite {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsDialog_SpecifyWebSite", resourceCulture);
            }
        }
        
        public static string WebReceiver_AppShortcutsDialog_UrlLaunchError {
            get {
                return ResourceManager.GetString("WebReceiver_AppShortcutsDialog_UrlLaunchError", resourceCulture);
            }
        }
        
        public static string WebReceiver_Properties_Page_Enum_Disconnect_Sessions_Text {
            get {
                return ResourceManager.GetString("WebReceiver_Properties_Page_Enum_Disconnect_Sessions_Text", resourceCulture);
            }
        }
        
        public static string WebReceiver_Properties_Page_Enum_Disconnect_Users_Text {
            get {
                return ResourceManager.GetString("WebReceiver_Properties_Page_Enum_Disconnect_Users_Text", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_AuthenticatedStore_No {
            get {
                return ResourceManager.GetString("WebReceiversControl_AuthenticatedStore_No", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_AuthenticatedStore_RemoteStore {
            get {
                return ResourceManager.GetString("WebReceiversControl_AuthenticatedStore_RemoteStore", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_AuthenticatedStore_Yes {
            get {
                return ResourceManager.GetString("WebReceiversControl_AuthenticatedStore_Yes", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_ColumnHeader_ClassicExperience {
            get {
                return ResourceManager.GetString("WebReceiversControl_ColumnHeader_ClassicExperience", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_ColumnHeader_StoreAuthenticated {
            get {
                return ResourceManager.GetString("WebReceiversControl_ColumnHeader_StoreAuthenticated", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_ColumnHeader_Url {
            get {
                return ResourceManager.GetString("WebReceiversControl_ColumnHeader_Url", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_ManageSites_EditCommand_Text {
            get {
                return ResourceManager.GetString("WebReceiversControl_ManageSites_EditCommand_Text", resourceCulture);
            }
        }
        
        public static string WebReceiversControl_Sites {
            get {
                return ResourceManager.GetString("WebReceiversControl_Sites", resourceCulture);
            }
        }
        
        public static string WebReceiverServiceLocationViewModel_Description_Text {
            get {
                return ResourceManager.GetString("WebReceiverServiceLocationViewModel_Description_Text", resourceCulture);
            }
        }
        
        public static string WebReceiverServiceLocationViewModel_ServiceName_Template {
            get {
                return ResourceManager.GetString("WebReceiverServiceLocationViewModel_ServiceName_Template", resourceCulture);
            }
        }
        
        public static string WebReceiverServiceLocationViewModel_Title_Text {
            get {
                return ResourceManager.GetString("WebReceiverServiceLocationViewModel_Title_Text", resourceCulture);
            }
        }
        
        public static string WebReceiverServiceLocationViewModel_VirtualFolderTemplate {
            get {
                return ResourceManager.GetString("WebReceiverServiceLocationViewModel_VirtualFolderTemplate", resourceCulture);
            }
        }
        
        public static string WebReceiverSite_AuthenticationMethodsListFormat {
            get {
                return ResourceManager.GetString("WebReceiverSite_AuthenticationMethodsListFormat", resourceCulture);
            }
        }
        
        public static string WebReceiverSite_NoAuthenticationMethods {
            get {
                return ResourceManager.GetString("WebReceiverSite_NoAuthenticationMethods", resourceCulture);
            }
        }
        
        public static string WebSite_WizardCaption {
            get {
                return ResourceManager.GetString("WebSite_WizardCaption", resourceCulture);
            }
        }
        
        public static string WelcomeScreenViewModel_StoreServicesCountText_The_current_number_of_Stores_on_this_server {
            get {
                return ResourceManager.GetString("WelcomeScreenViewModel_StoreServicesCountText_The_current_number_of_Stores_on_this_serv" +
                        "er", resourceCulture);
            }
        }
        
        public static string WizardExtensionPageHostName_DisplayName {
            get {
                return ResourceManager.GetString("WizardExtensionPageHostName_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardExtensionPageRemoteAccess_DisplayName {
            get {
                return ResourceManager.GetString("WizardExtensionPageRemoteAccess_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageAppliances_DescriptionText {
            get {
                return ResourceManager.GetString("WizardPageAppliances_DescriptionText", resourceCulture);
            }
        }
        
        public static string WizardPageAppliances_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageAppliances_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageAppliances_TitleText {
            get {
                return ResourceManager.GetString("WizardPageAppliances_TitleText", resourceCulture);
            }
        }
        
        public static string WizardPageAuthMethods_Description_Text {
            get {
                return ResourceManager.GetString("WizardPageAuthMethods_Description_Text", resourceCulture);
            }
        }
        
        public static string WizardPageAuthMethods_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageAuthMethods_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageAuthMethods_MethodsChangedDialog_Prompt_FormatText {
            get {
                return ResourceManager.GetString("WizardPageAuthMethods_MethodsChangedDialog_Prompt_FormatText", resourceCulture);
            }
        }
        
        public static string WizardPageAuthMethods_MethodsChangedDialog_Prompt_TitleText {
            get {
                return ResourceManager.GetString("WizardPageAuthMethods_MethodsChangedDialog_Prompt_TitleText", resourceCulture);
            }
        }
        
        public static string WizardPageAuthMethods_MethodsChangedDialog_TitleText {
            get {
                return ResourceManager.GetString("WizardPageAuthMethods_MethodsChangedDialog_TitleText", resourceCulture);
            }
        }
        
        public static string WizardPageAuthMethods_Title_Text {
            get {
                return ResourceManager.GetString("WizardPageAuthMethods_Title_Text", resourceCulture);
            }
        }
        
        public static string WizardPageObrotroOnline_DisplayName {
            get {
                return ResourceManager.GetString("WizardPageObrotroOnline_DisplayName", resourceCulture);
            }
        }
        
        public static string WizardPageCreating_Adding_Gateway_Server {
            get {
                return ResourceManager.GetString("WizardPageCreating_Adding_Gateway_Server", resourceCulture);
            }
        }
        
        public static string WizardPageCreating_ProgressText {
            get {
                return ResourceManager.GetString("WizardPageCreating_ProgressText", resourceCulture);
            }
        }
    }
}
