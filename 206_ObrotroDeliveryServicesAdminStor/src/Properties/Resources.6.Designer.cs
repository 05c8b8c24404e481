#pragma warning disable 1591

namespace Obrotro.DeliveryServices.Admin.Stores.Properties {
    public partial class Resources {
        
        public static string SecureticketAuthorityControl_STAEnableSessionReliability {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_STAEnableSessionReliability", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityControl_STAEnableSessionReliability_Description {
            get {
                return ResourceManager.GetString("SecureticketAuthorityControl_STAEnableSessionReliability_Description", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityViewModel_BypassSTA_ErrorBelowMinimum {
            get {
                return ResourceManager.GetString("SecureticketAuthorityViewModel_BypassSTA_ErrorBelowMinimum", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityViewModel_LoadBalanceSTA_InsufficentSTAUrlsError {
            get {
                return ResourceManager.GetString("SecureticketAuthorityViewModel_LoadBalanceSTA_InsufficentSTAUrlsError", resourceCulture);
            }
        }
        
        public static string SecureticketAuthorityViewModel_NoSecureTicketAuthority_ErrorMessage {
            get {
                return ResourceManager.GetString("SecureticketAuthorityViewModel_NoSecureTicketAuthority_ErrorMessage", resourceCulture);
            }
        }
        
        public static string SelectControllersDialog_Description {
            get {
                return ResourceManager.GetString("SelectControllersDialog_Description", resourceCulture);
            }
        }
        
        public static string SelectControllersDialog_Title {
            get {
                return ResourceManager.GetString("SelectControllersDialog_Title", resourceCulture);
            }
        }
        
        public static string SessionSettings_Authentication_Token_Lifetime_Label_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Authentication_Token_Lifetime_Label_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Comm_Attempts_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Comm_Attempts_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Comm_Timeout_Minutes_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Comm_Timeout_Minutes_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Comm_Timeout_Seconds_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Comm_Timeout_Seconds_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Communication_Attempts_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Communication_Attempts_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Multi_Click_Label_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Multi_Click_Label_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Session_Timeout_Hours_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Session_Timeout_Hours_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Session_Timeout_Minutes_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Session_Timeout_Minutes_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SessionSettings_Sign_In_Tooltip_Text {
            get {
                return ResourceManager.GetString("SessionSettings_Sign_In_Tooltip_Text", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_BaseUrl {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_BaseUrl", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_Confirmation_Description {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_Confirmation_Description", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_Confirmation_Message {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_Confirmation_Title {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_Confirmation_Title", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_Description {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_Description", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_SetDefaultSite {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_SetDefaultSite", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_Store {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_Store", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_Title {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_Title", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_ValidationError {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_ValidationError", resourceCulture);
            }
        }
        
        public static string SetDefaultIISSiteDialog_WebSites {
            get {
                return ResourceManager.GetString("SetDefaultIISSiteDialog_WebSites", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_ClassicExperience_Caption {
            get {
                return ResourceManager.GetString("SetReceiverExperience_ClassicExperience_Caption", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_ClassicExperience_InfoText {
            get {
                return ResourceManager.GetString("SetReceiverExperience_ClassicExperience_InfoText", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_ClassicExperience_WarningText {
            get {
                return ResourceManager.GetString("SetReceiverExperience_ClassicExperience_WarningText", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_PageName {
            get {
                return ResourceManager.GetString("SetReceiverExperience_PageName", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_ReceiverForWebExperience_Caption {
            get {
                return ResourceManager.GetString("SetReceiverExperience_ReceiverForWebExperience_Caption", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_ReceiverForWebExperience_InfoText {
            get {
                return ResourceManager.GetString("SetReceiverExperience_ReceiverForWebExperience_InfoText", resourceCulture);
            }
        }
        
        public static string SetReceiverExperience_TitleText {
            get {
                return ResourceManager.GetString("SetReceiverExperience_TitleText", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_Interval_Days {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_Interval_Days", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_Interval_Hours {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_Interval_Hours", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_Interval_Minutes {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_Interval_Minutes", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_Interval_Seconds {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_Interval_Seconds", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_SessionTimeout_Label {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_SessionTimeout_Label", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_ValidationError_CommunicationAttempts {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_ValidationError_CommunicationAttempts", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_ValidationError_CommunicationTimeout {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_ValidationError_CommunicationTimeout", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_ValidationError_SessionTimeout {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_ValidationError_SessionTimeout", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Dialog_ValidationError_SignInTimeout {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Dialog_ValidationError_SignInTimeout", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Page_Description_Text {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Page_Description_Text", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Page_Name {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Page_Name", resourceCulture);
            }
        }
        
        public static string SetSessionTimeout_Page_Title_Text {
            get {
                return ResourceManager.GetString("SetSessionTimeout_Page_Title_Text", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_AvailableAuthMethod_IsEnabled_ColumnHeader {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_AvailableAuthMethod_IsEnabled_ColumnHeader", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_AvailableAuthMethod_MethodName_ColumnHeader {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_AvailableAuthMethod_MethodName_ColumnHeader", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_AvailableAuthMethodsHeader {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_AvailableAuthMethodsHeader", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_Description_Text {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_Description_Text", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_Description_Text_Line1 {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_Description_Text_Line1", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_Description_Text_Line2 {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_Description_Text_Line2", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_Description_TextWizard_Line2 {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_Description_TextWizard_Line2", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_NoAuthMethodsAvailable {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_NoAuthMethodsAvailable", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_StoreName_Text {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_StoreName_Text", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_UseSharedAuth_Text {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_UseSharedAuth_Text", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationControl_Warning_ToolTipText {
            get {
                return ResourceManager.GetString("SharedAuthenticationControl_Warning_ToolTipText", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationDialog_ConfirmationDialog_DescriptionText_Confirm {
            get {
                return ResourceManager.GetString("SharedAuthenticationDialog_ConfirmationDialog_DescriptionText_Confirm", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationDialog_ConfirmationDialog_TitleText_Dedicated {
            get {
                return ResourceManager.GetString("SharedAuthenticationDialog_ConfirmationDialog_TitleText_Dedicated", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationDialog_ConfirmationDialog_TitleText_Shared {
            get {
                return ResourceManager.GetString("SharedAuthenticationDialog_ConfirmationDialog_TitleText_Shared", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationDialog_DescriptionText {
            get {
                return ResourceManager.GetString("SharedAuthenticationDialog_DescriptionText", resourceCulture);
            }
        }
        
        public static string SharedAuthenticationDialog_TitleText {
            get {
                return ResourceManager.GetString("SharedAuthenticationDialog_TitleText", resourceCulture);
            }
        }
        
        public static string SilentAuthControl_AccessControl {
            get {
                return ResourceManager.GetString("SilentAuthControl_AccessControl", resourceCulture);
            }
        }
        
        public static string SilentAuthenticationViewModel_AccessController_Error {
            get {
                return ResourceManager.GetString("SilentAuthenticationViewModel_AccessController_Error", resourceCulture);
            }
        }
        
        public static string SiteLocationViewModel_VirtualFolderTemplate_For_Override_StoreName {
            get {
                return ResourceManager.GetString("SiteLocationViewModel_VirtualFolderTemplate_For_Override_StoreName", resourceCulture);
            }
        }
        
        public static string SiteLocationViewModel_VirtualFolderTemplate_Suffix {
            get {
                return ResourceManager.GetString("SiteLocationViewModel_VirtualFolderTemplate_Suffix", resourceCulture);
            }
        }
        
        public static string SitesListControl_Name {
            get {
                return ResourceManager.GetString("SitesListControl_Name", resourceCulture);
            }
        }
        
        public static string SitesListControl_StoreAuthenticated {
            get {
                return ResourceManager.GetString("SitesListControl_StoreAuthenticated", resourceCulture);
            }
        }
        
        public static string SitesListControl_URL {
            get {
                return ResourceManager.GetString("SitesListControl_URL", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethods_MethodNotAvailable {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethods_MethodNotAvailable", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethods_PageName {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethods_PageName", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethodsDialog_Description {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethodsDialog_Description", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethodsDialog_Title {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethodsDialog_Title", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethodsForm_AddRemoveAuthMethods {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethodsForm_AddRemoveAuthMethods", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethodsForm_AuthMethods {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethodsForm_AuthMethods", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethodsForm_Description {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethodsForm_Description", resourceCulture);
            }
        }
        
        public static string SpecifyAvailableAuthMethodsForm_SelectAnAuthMethod {
            get {
                return ResourceManager.GetString("SpecifyAvailableAuthMethodsForm_SelectAnAuthMethod", resourceCulture);
            }
        }
        
        public static string STAResolver_ColumnHeader_EditedURL {
            get {
                return ResourceManager.GetString("STAResolver_ColumnHeader_EditedURL", resourceCulture);
            }
        }
        
        public static string STAResolver_ColumnHeader_ProvidedURL {
            get {
                return ResourceManager.GetString("STAResolver_ColumnHeader_ProvidedURL", resourceCulture);
            }
        }
        
        public static string STAResolver_ColumnHeader_StaID {
            get {
                return ResourceManager.GetString("STAResolver_ColumnHeader_StaID", resourceCulture);
            }
        }
        
        public static string STAResolver_ColumnHeader_Status {
            get {
                return ResourceManager.GetString("STAResolver_ColumnHeader_Status", resourceCulture);
            }
        }
        
        public static string STAResolver_Mismatch_Error_Code_Status {
            get {
                return ResourceManager.GetString("STAResolver_Mismatch_Error_Code_Status", resourceCulture);
            }
        }
        
        public static string STAResolver_MissingID_Warning_Status {
            get {
                return ResourceManager.GetString("STAResolver_MissingID_Warning_Status", resourceCulture);
            }
        }
        
        public static string STAResolver_OK_Code_Status {
            get {
                return ResourceManager.GetString("STAResolver_OK_Code_Status", resourceCulture);
            }
        }
        
        public static string STAResolver_Resolve_Error_Code_Status {
            get {
                return ResourceManager.GetString("STAResolver_Resolve_Error_Code_Status", resourceCulture);
            }
        }
        
        public static string STAResolver_SkipValidation {
            get {
                return ResourceManager.GetString("STAResolver_SkipValidation", resourceCulture);
            }
        }
        
        public static string STAResolver_STA_Error {
            get {
                return ResourceManager.GetString("STAResolver_STA_Error", resourceCulture);
            }
        }
        
        public static string STAResolver_STA_ImportError {
            get {
                return ResourceManager.GetString("STAResolver_STA_ImportError", resourceCulture);
            }
        }
        
        public static string StatusMessage_WebReceiver_ConfigureAuthMethodSeparately {
            get {
                return ResourceManager.GetString("StatusMessage_WebReceiver_ConfigureAuthMethodSeparately", resourceCulture);
            }
        }
        
        public static string StatusMessage_WebReceiver_ConfigureAuthMethodsSeparately {
            get {
                return ResourceManager.GetString("StatusMessage_WebReceiver_ConfigureAuthMethodsSeparately", resourceCulture);
            }
        }
        
        public static string StoreAuthenticated_No {
            get {
                return ResourceManager.GetString("StoreAuthenticated_No", resourceCulture);
            }
        }
        
        public static string StoreAuthenticated_Yes {
            get {
                return ResourceManager.GetString("StoreAuthenticated_Yes", resourceCulture);
            }
        }
        
        public static string StoreCfgExportExpandableViewModel_OtherGateways {
            get {
                return ResourceManager.GetString("StoreCfgExportExpandableViewModel_OtherGateways", resourceCulture);
            }
        }
        
        public static string StoreCfgExportProvFileExpandableViewModel_DefaultGateway {
            get {
                return ResourceManager.GetString("StoreCfgExportProvFileExpandableViewModel_DefaultGateway", resourceCulture);
            }
        }
        
        public static string StoreCfgExportProvFileExpandableViewModel_ExternalBeacons {
            get {
                return ResourceManager.GetString("StoreCfgExportProvFileExpandableViewModel_ExternalBeacons", resourceCulture);
            }
        }
        
        public static string StoreCfgExportProvFileExpandableViewModel_InternalBeacons {
            get {
                return ResourceManager.GetString("StoreCfgExportProvFileExpandableViewModel_InternalBeacons", resourceCulture);
            }
        }
        
        public static string StoreCfgProvFileExpandableViewModel_StoreAddress {
            get {
                return ResourceManager.GetString("StoreCfgProvFileExpandableViewModel_StoreAddress", resourceCulture);
            }
        }
        
        public static string StoreCfgProvFileExpandableViewModel_StoreName {
            get {
                return ResourceManager.GetString("StoreCfgProvFileExpandableViewModel_StoreName", resourceCulture);
            }
        }
        
        public static string StoreCfgProvFileExpandableViewModel_TitleAccess {
            get {
                return ResourceManager.GetString("StoreCfgProvFileExpandableViewModel_TitleAccess", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_Export {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_Export", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_ExportFileFilter {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_ExportFileFilter", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_ExportProvisioningFile {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_ExportProvisioningFile", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_ExportProvisioningFile_Description {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_ExportProvisioningFile_Description", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_NoAccountFound {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_NoAccountFound", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_OK {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_OK", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_SelectMultipleStores {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_SelectMultipleStores", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_SetupRemoteAccess {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_SetupRemoteAccess", resourceCulture);
            }
        }
        
        public static string StoreConfigRemoteAccessController_SetupRemoteAccessExtBeaconsNotDefined {
            get {
                return ResourceManager.GetString("StoreConfigRemoteAccessController_SetupRemoteAccessExtBeaconsNotDefined", resourceCulture);
            }
        }
        
        public static string StoreDisplayDTO_Store {
            get {
                return ResourceManager.GetString("StoreDisplayDTO_Store", resourceCulture);
            }
        }
        
        public static string StoreDisplayDTO_StoreAccessInternal {
            get {
                return ResourceManager.GetString("StoreDisplayDTO_StoreAccessInternal", resourceCulture);
            }
        }
        
        public static string StoreDisplayDTO_StoreAccessPublic {
            get {
                return ResourceManager.GetString("StoreDisplayDTO_StoreAccessPublic", resourceCulture);
            }
        }
        
        public static string StoreExperienceForNative_Classic {
            get {
                return ResourceManager.GetString("StoreExperienceForNative_Classic", resourceCulture);
            }
        }
        
        public static string StoreExperienceForNative_ReceiverForWeb {
            get {
                return ResourceManager.GetString("StoreExperienceForNative_ReceiverForWeb", resourceCulture);
            }
        }
        
        public static string StoreOverview_AuthenticationMethods {
            get {
                return ResourceManager.GetString("StoreOverview_AuthenticationMethods", resourceCulture);
            }
        }
        
        public static string StoreOverview_AuthenticationService {
            get {
                return ResourceManager.GetString("StoreOverview_AuthenticationService", resourceCulture);
            }
        }
        
        public static string StoreOverview_AuthenticationService_Shared {
            get {
                return ResourceManager.GetString("StoreOverview_AuthenticationService_Shared", resourceCulture);
            }
        }
        
        public static string StoreOverview_AuthenticationService_ThisStoreOnly {
            get {
                return ResourceManager.GetString("StoreOverview_AuthenticationService_ThisStoreOnly", resourceCulture);
            }
        }
        
        public static string StoreOverviewControl_Create_authentication_Service {
            get {
                return ResourceManager.GetString("StoreOverviewControl_Create_authentication_Service", resourceCulture);
            }
        }
        
        public static string StoreOverviewControl_Create_store_service {
            get {
                return ResourceManager.GetString("StoreOverviewControl_Create_store_service", resourceCulture);
            }
        }
        
        public static string StoreOverviewControl_No_Store_Selected {
            get {
                return ResourceManager.GetString("StoreOverviewControl_No_Store_Selected", resourceCulture);
            }
        }
        
        public static string StoreOverviewControl_not_selected_store {
            get {
                return ResourceManager.GetString("StoreOverviewControl_not_selected_store", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_Application_Access {
            get {
                return ResourceManager.GetString("StorePropertiesControl_Application_Access", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_AppSync_Header {
            get {
                return ResourceManager.GetString("StorePropertiesControl_AppSync_Header", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_Authenticated {
            get {
                return ResourceManager.GetString("StorePropertiesControl_Authenticated", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_Name {
            get {
                return ResourceManager.GetString("StorePropertiesControl_Name", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_Overview {
            get {
                return ResourceManager.GetString("StorePropertiesControl_Overview", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_RemoteAccess {
            get {
                return ResourceManager.GetString("StorePropertiesControl_RemoteAccess", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_RemoteAccess_FullVPN {
            get {
                return ResourceManager.GetString("StorePropertiesControl_RemoteAccess_FullVPN", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_RemoteAccess_None {
            get {
                return ResourceManager.GetString("StorePropertiesControl_RemoteAccess_None", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_RemoteAccess_NoVPN {
            get {
                return ResourceManager.GetString("StorePropertiesControl_RemoteAccess_NoVPN", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_Status {
            get {
                return ResourceManager.GetString("StorePropertiesControl_Status", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_StoreUsingX1ForNative {
            get {
                return ResourceManager.GetString("StorePropertiesControl_StoreUsingX1ForNative", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_SubscriptionEnabled {
            get {
                return ResourceManager.GetString("StorePropertiesControl_SubscriptionEnabled", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_URL {
            get {
                return ResourceManager.GetString("StorePropertiesControl_URL", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_XenAppServicesNotEnabled {
            get {
                return ResourceManager.GetString("StorePropertiesControl_XenAppServicesNotEnabled", resourceCulture);
            }
        }
        
        public static string StorePropertiesControl_XenAppServicesURL {
            get {
                return ResourceManager.GetString("StorePropertiesControl_XenAppServicesURL", resourceCulture);
            }
        }
        
        public static string StoresController_NStores_FormatText {
            get {
                return ResourceManager.GetString("StoresController_NStores_FormatText", resourceCulture);
            }
        }
        
        public static string StoresController_RefreshSites_An_error_occurred_during_refresh {
            get {
                return ResourceManager.GetString("StoresController_RefreshSites_An_error_occurred_during_refresh", resourceCulture);
            }
        }
        
        public static string StoresController_StoreNames_FormatText {
            get {
                return ResourceManager.GetString("StoresController_StoreNames_FormatText", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_Description_Text {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_Description_Text", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_ServiceName_Template {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_ServiceName_Template", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_StoreVirtualFolderTemplate_ForUserOverride {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_StoreVirtualFolderTemplate_ForUserOverride", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_Title_Text {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_Title_Text", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_Validate_Please_Specify_A_Valid_Store_Name {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_Validate_Please_Specify_A_Valid_Store_Name", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_Validate_Store_Name_Already_Taken {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_Validate_Store_Name_Already_Taken", resourceCulture);
            }
        }
        
        public static string StoreServiceLocationViewModel_VirtualFolder_Template {
            get {
                return ResourceManager.GetString("StoreServiceLocationViewModel_VirtualFolder_Template", resourceCulture);
            }
        }
        
        public static string StoresFormView_AdvertiseStore_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_AdvertiseStore_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_AdvertiseStore_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_AdvertiseStore_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_CfgRemoteAccess_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_CfgRemoteAccess_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_CfgRemoteAccess_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_CfgRemoteAccess_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ConfigureMandatoryStore_Disable_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ConfigureMandatoryStore_Disable_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ConfigureMandatoryStore_Disable_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ConfigureMandatoryStore_Disable_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ConfigureMandatoryStore_Enable_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ConfigureMandatoryStore_Enable_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ConfigureMandatoryStore_Enable_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ConfigureMandatoryStore_Enable_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ConfigureStoreOptions_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ConfigureStoreOptions_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ConfigureStoreOptions_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ConfigureStoreOptions_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_EnableLegacySupport_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_EnableLegacySupport_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_EnableLegacySupport_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_EnableLegacySupport_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_ExportStoreProvisioningFile_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_ExportStoreProvisioningFile_ActionDescription", resourceCulture);
            }
        }
        
        public static string StoresFormView_ExportStoreProvisioningFile_ActionName {
            get {
                return ResourceManager.GetString("StoresFormView_ExportStoreProvisioningFile_ActionName", resourceCulture);
            }
        }
        
        public static string StoresFormView_HideStore_ActionDescription {
            get {
                return ResourceManager.GetString("StoresFormView_HideStore_ActionDescription", resourceCulture);
            }
        }
    }
}
