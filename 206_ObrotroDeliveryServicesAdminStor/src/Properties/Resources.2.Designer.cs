namespace Obrotro.DeliveryServices.Admin.Stores.Properties {
    public partial class Resources {
        
        public static string AggregateResourcesDialog_Aggregate_ButtonText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_Aggregate_ButtonText", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_Aggregated_Title {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_Aggregated_Title", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_ControllerSettings_SectionText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_ControllerSettings_SectionText", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_ControllerSettings_SectionTitleText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_ControllerSettings_SectionTitleText", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_Description {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_Description", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_Identical_CheckboxText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_Identical_CheckboxText", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_LoadBalance_CheckboxText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_LoadBalance_CheckboxText", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_None_ItemText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_None_ItemText", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_NotAggregated_Title {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_NotAggregated_Title", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_Title {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_Title", resourceCulture);
            }
        }
        
        public static string AggregateResourcesDialog_Unaggregate_ButtonText {
            get {
                return ResourceManager.GetString("AggregateResourcesDialog_Unaggregate_ButtonText", resourceCulture);
            }
        }
        
        public static string ApplianceControl_ListViewTitle {
            get {
                return ResourceManager.GetString("ApplianceControl_ListViewTitle", resourceCulture);
            }
        }
        
        public static string ApplianceViewModel_ApplianceRequired_Error {
            get {
                return ResourceManager.GetString("ApplianceViewModel_ApplianceRequired_Error", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_AggregatedHeader {
            get {
                return ResourceManager.GetString("AssignControllersControl_AggregatedHeader", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_AggregatedNo_Text {
            get {
                return ResourceManager.GetString("AssignControllersControl_AggregatedNo_Text", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_AggregatedYes_Text {
            get {
                return ResourceManager.GetString("AssignControllersControl_AggregatedYes_Text", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_ControllerHeader {
            get {
                return ResourceManager.GetString("AssignControllersControl_ControllerHeader", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_FailOver_InfoText {
            get {
                return ResourceManager.GetString("AssignControllersControl_FailOver_InfoText", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_LoadBalance_InfoText {
            get {
                return ResourceManager.GetString("AssignControllersControl_LoadBalance_InfoText", resourceCulture);
            }
        }
        
        public static string AssignControllersControl_TypeHeader {
            get {
                return ResourceManager.GetString("AssignControllersControl_TypeHeader", resourceCulture);
            }
        }
        
        public static string AssignControllersPage_DisplayName {
            get {
                return ResourceManager.GetString("AssignControllersPage_DisplayName", resourceCulture);
            }
        }
        
        public static string AssignControllersPage_SpecifyController_ErrorText {
            get {
                return ResourceManager.GetString("AssignControllersPage_SpecifyController_ErrorText", resourceCulture);
            }
        }
        
        public static string AssignControllersPage_Title {
            get {
                return ResourceManager.GetString("AssignControllersPage_Title", resourceCulture);
            }
        }
        
        public static string AssignFarms_FarmColumnHeader_Text {
            get {
                return ResourceManager.GetString("AssignFarms_FarmColumnHeader_Text", resourceCulture);
            }
        }
        
        public static string AssignZones_ZoneColumnHeader_Text {
            get {
                return ResourceManager.GetString("AssignZones_ZoneColumnHeader_Text", resourceCulture);
            }
        }
        
        public static string AssignZonesDialogViewModel_DuplicateName_ErrorText {
            get {
                return ResourceManager.GetString("AssignZonesDialogViewModel_DuplicateName_ErrorText", resourceCulture);
            }
        }
        
        public static string AuthenticationController_RefreshAuthenticationSites_An_error_occurred_during_refresh {
            get {
                return ResourceManager.GetString("AuthenticationController_RefreshAuthenticationSites_An_error_occurred_during_refresh", resourceCulture);
            }
        }
        
        public static string AuthenticationMethod_Warning_ConfigurePerWebsite {
            get {
                return ResourceManager.GetString("AuthenticationMethod_Warning_ConfigurePerWebsite", resourceCulture);
            }
        }
        
        public static string AuthenticationMethod_Warning_MethodRequiredForRemoteAccess {
            get {
                return ResourceManager.GetString("AuthenticationMethod_Warning_MethodRequiredForRemoteAccess", resourceCulture);
            }
        }
        
        public static string AuthenticationMethod_Warning_SitesWillNotHaveAuthMethods {
            get {
                return ResourceManager.GetString("AuthenticationMethod_Warning_SitesWillNotHaveAuthMethods", resourceCulture);
            }
        }
        
        public static string AuthenticationMethod_Warning_SiteWillNotHaveAuthMethods {
            get {
                return ResourceManager.GetString("AuthenticationMethod_Warning_SiteWillNotHaveAuthMethods", resourceCulture);
            }
        }
        
        public static string AuthenticationMethodsControl_ColumnHeading_Comments {
            get {
                return ResourceManager.GetString("AuthenticationMethodsControl_ColumnHeading_Comments", resourceCulture);
            }
        }
        
        public static string AuthenticationMethodsControl_ColumnHeading_Method {
            get {
                return ResourceManager.GetString("AuthenticationMethodsControl_ColumnHeading_Method", resourceCulture);
            }
        }
        
        public static string AuthenticationMethodsControl_ColumnHeading_Settings {
            get {
                return ResourceManager.GetString("AuthenticationMethodsControl_ColumnHeading_Settings", resourceCulture);
            }
        }
        
        public static string AuthenticationMethodsControl_ConfigureButtonText {
            get {
                return ResourceManager.GetString("AuthenticationMethodsControl_ConfigureButtonText", resourceCulture);
            }
        }
        
        public static string AuthenticationSDK_HelpUrl {
            get {
                return ResourceManager.GetString("AuthenticationSDK_HelpUrl", resourceCulture);
            }
        }
        
        public static string AuthenticationSettings_Description {
            get {
                return ResourceManager.GetString("AuthenticationSettings_Description", resourceCulture);
            }
        }
        
        public static string AuthenticationSettings_DisplayName {
            get {
                return ResourceManager.GetString("AuthenticationSettings_DisplayName", resourceCulture);
            }
        }
        
        public static string AuthenticationSettings_Title {
            get {
                return ResourceManager.GetString("AuthenticationSettings_Title", resourceCulture);
            }
        }
        
        public static string AuthenticationSettingsViewModel_AuthenticationSettings_Description {
            get {
                return ResourceManager.GetString("AuthenticationSettingsViewModel_AuthenticationSettings_Description", resourceCulture);
            }
        }
        
        public static string AuthenticationSettingsViewModel_AuthenticationSettings_DisplayName {
            get {
                return ResourceManager.GetString("AuthenticationSettingsViewModel_AuthenticationSettings_DisplayName", resourceCulture);
            }
        }
        
        public static string AuthenticationSettingsViewModel_AuthenticationSettings_Title {
            get {
                return ResourceManager.GetString("AuthenticationSettingsViewModel_AuthenticationSettings_Title", resourceCulture);
            }
        }
        
        public static string AUthSDkHelpUrl_LaunchError {
            get {
                return ResourceManager.GetString("AUthSDkHelpUrl_LaunchError", resourceCulture);
            }
        }
        
        public static string AuthServiceLocationViewModel_DescriptionText {
            get {
                return ResourceManager.GetString("AuthServiceLocationViewModel_DescriptionText", resourceCulture);
            }
        }
        
        public static string AuthServiceLocationViewModel_ServiceName_Template {
            get {
                return ResourceManager.GetString("AuthServiceLocationViewModel_ServiceName_Template", resourceCulture);
            }
        }
        
        public static string AuthServiceLocationViewModel_TitleText {
            get {
                return ResourceManager.GetString("AuthServiceLocationViewModel_TitleText", resourceCulture);
            }
        }
        
        public static string AuthServiceLocationViewModel_VirtualFolder_Template {
            get {
                return ResourceManager.GetString("AuthServiceLocationViewModel_VirtualFolder_Template", resourceCulture);
            }
        }
        
        public static string AuthServiceLocationViewModel_VirtualFolderTemplate_Suffix {
            get {
                return ResourceManager.GetString("AuthServiceLocationViewModel_VirtualFolderTemplate_Suffix", resourceCulture);
            }
        }
        
        public static string Beacons_PluginDescription {
            get {
                return ResourceManager.GetString("Beacons_PluginDescription", resourceCulture);
            }
        }
        
        public static string BeaconsMainView_BeaconsNode_Description {
            get {
                return ResourceManager.GetString("BeaconsMainView_BeaconsNode_Description", resourceCulture);
            }
        }
        
        public static string BeaconsMainView_BeaconsNode_Header {
            get {
                return ResourceManager.GetString("BeaconsMainView_BeaconsNode_Header", resourceCulture);
            }
        }
        
        public static string BeaconsMainView_External {
            get {
                return ResourceManager.GetString("BeaconsMainView_External", resourceCulture);
            }
        }
        
        public static string BeaconsMainView_Internal {
            get {
                return ResourceManager.GetString("BeaconsMainView_Internal", resourceCulture);
            }
        }
        
        public static string BeaconsMainView_SpecifyExternalBeacons {
            get {
                return ResourceManager.GetString("BeaconsMainView_SpecifyExternalBeacons", resourceCulture);
            }
        }
        
        public static string BeaconsNode_BeaconsNode_Title {
            get {
                return ResourceManager.GetString("BeaconsNode_BeaconsNode_Title", resourceCulture);
            }
        }
        
        public static string BeaconsNode_ManageBeacon {
            get {
                return ResourceManager.GetString("BeaconsNode_ManageBeacon", resourceCulture);
            }
        }
        
        public static string BeaconsNode_ManageBeacons_Description {
            get {
                return ResourceManager.GetString("BeaconsNode_ManageBeacons_Description", resourceCulture);
            }
        }
        
        public static string ObrotroOnlineControl_application_immediatly {
            get {
                return ResourceManager.GetString("ObrotroOnlineControl_application_immediatly", resourceCulture);
            }
        }
        
        public static string ObrotroOnlineControl_contact_IT {
            get {
                return ResourceManager.GetString("ObrotroOnlineControl_contact_IT", resourceCulture);
            }
        }
        
        public static string ObrotroOnlineControl_Include_following {
            get {
                return ResourceManager.GetString("ObrotroOnlineControl_Include_following", resourceCulture);
            }
        }
        
        public static string ObrotroOnlineControl_trial_account {
            get {
                return ResourceManager.GetString("ObrotroOnlineControl_trial_account", resourceCulture);
            }
        }
        
        public static string ObrotroOnlineControl_When_users_add {
            get {
                return ResourceManager.GetString("ObrotroOnlineControl_When_users_add", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_DefaultView_DescriptionText_Auto {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_DefaultView_DescriptionText_Auto", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_DefaultView_DisplayText_Application {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_DefaultView_DisplayText_Application", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_DefaultView_DisplayText_Auto {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_DefaultView_DisplayText_Auto", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_DefaultView_DisplayText_Desktops {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_DefaultView_DisplayText_Desktops", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ApplicationsAndDesktopsViewOnReceiver {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ApplicationsAndDesktopsViewOnReceiver", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ChkBox_AutoLaunchDesktop {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ChkBox_AutoLaunchDesktop", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ChkBox_EnableReceiverConfiguration {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ChkBox_EnableReceiverConfiguration", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ChkBox_ShowDesktopViewer {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ChkBox_ShowDesktopViewer", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_Description {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_Description", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_EnableReceiverConfiguration_Info {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_EnableReceiverConfiguration_Info", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_Label_DefaultView {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_Label_DefaultView", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_Label_MultiClickDuration {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_Label_MultiClickDuration", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_Label_SelectView {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_Label_SelectView", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_MultiClickDuration_Error {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_MultiClickDuration_Error", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_MultiClickDuration_Info {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_MultiClickDuration_Info", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_MultiClickDuration_Seconds {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_MultiClickDuration_Seconds", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_Name {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_Name", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ShowDesktopViewer_Info {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ShowDesktopViewer_Info", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_Title {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_Title", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ToolTip_AutoLaunchDesktop {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ToolTip_AutoLaunchDesktop", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_ValidationError_MulticlickTimeout {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_ValidationError_MulticlickTimeout", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_Page_WebSessions {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_Page_WebSessions", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_ViewOption_DescriptionText_Applications {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_ViewOption_DescriptionText_Applications", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_ViewOption_DescriptionText_Desktops {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_ViewOption_DescriptionText_Desktops", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_ViewOption_DisplayText_Applications {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_ViewOption_DisplayText_Applications", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_ViewOption_DisplayText_AppsAndDesktops {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_ViewOption_DisplayText_AppsAndDesktops", resourceCulture);
            }
        }
        
        public static string ClientInterfaceSettings_ViewOption_DisplayText_Desktops {
            get {
                return ResourceManager.GetString("ClientInterfaceSettings_ViewOption_DisplayText_Desktops", resourceCulture);
            }
        }
        
        public static string ClusterNodesView_SpecifyAppliances {
            get {
                return ResourceManager.GetString("ClusterNodesView_SpecifyAppliances", resourceCulture);
            }
        }
        
        public static string ConfigureAdvertiseStore_Advertise_Caption {
            get {
                return ResourceManager.GetString("ConfigureAdvertiseStore_Advertise_Caption", resourceCulture);
            }
        }
        
        public static string ConfigureAdvertiseStore_Advertise_InfoText {
            get {
                return ResourceManager.GetString("ConfigureAdvertiseStore_Advertise_InfoText", resourceCulture);
            }
        }
        
        public static string ConfigureAdvertiseStore_Hide_Caption {
            get {
                return ResourceManager.GetString("ConfigureAdvertiseStore_Hide_Caption", resourceCulture);
            }
        }
        
        public static string ConfigureAdvertiseStore_Hide_InfoText {
            get {
                return ResourceManager.GetString("ConfigureAdvertiseStore_Hide_InfoText", resourceCulture);
            }
        }
        
        public static string ConfigureAdvertiseStore_Page_DisplayName {
            get {
                return ResourceManager.GetString("ConfigureAdvertiseStore_Page_DisplayName", resourceCulture);
            }
        }
        
        public static string ConfigureAdvertiseStore_Page_TitleText {
            get {
                return ResourceManager.GetString("ConfigureAdvertiseStore_Page_TitleText", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_DeployOptions_InstallLocally {
            get {
                return ResourceManager.GetString("ConfigureHTML5_DeployOptions_InstallLocally", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_DeployOptions_UseIfLocalFails {
            get {
                return ResourceManager.GetString("ConfigureHTML5_DeployOptions_UseIfLocalFails", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_DeployOptions_UseIfLocalFails_InfoText {
            get {
                return ResourceManager.GetString("ConfigureHTML5_DeployOptions_UseIfLocalFails_InfoText", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_DeployOptions_UseOnlyHTML5 {
            get {
                return ResourceManager.GetString("ConfigureHTML5_DeployOptions_UseOnlyHTML5", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_InvalidReason_InvalidMacRemotePath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_InvalidReason_InvalidMacRemotePath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_InvalidReason_InvalidWindowsRemotePath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_InvalidReason_InvalidWindowsRemotePath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_InvalidReason_MacLocalFileNotSpecified {
            get {
                return ResourceManager.GetString("ConfigureHTML5_InvalidReason_MacLocalFileNotSpecified", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_InvalidReason_WindowsLocalFileNotSpecified {
            get {
                return ResourceManager.GetString("ConfigureHTML5_InvalidReason_WindowsLocalFileNotSpecified", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_NoFileAvailable {
            get {
                return ResourceManager.GetString("ConfigureHTML5_NoFileAvailable", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Btn_UploadMacFile {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Btn_UploadMacFile", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Btn_UploadWindowFile {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Btn_UploadWindowFile", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_ChkBox_SingleTabLaunch {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_ChkBox_SingleTabLaunch", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Description {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Description", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_AllowHDXEngine {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_AllowHDXEngine", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_DeploymentOption {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_DeploymentOption", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_MacSourcePath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_MacSourcePath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_SelectSourceMac {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_SelectSourceMac", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_SelectSourceWindows {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_SelectSourceWindows", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_UpgradePluginAtLogon {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_UpgradePluginAtLogon", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Label_WindowsSourcePath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Label_WindowsSourcePath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_LabelWithAccessText_MacSourcePath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_LabelWithAccessText_MacSourcePath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_LabelWithAccessText_WindowsSourcePath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_LabelWithAccessText_WindowsSourcePath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Name {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Name", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_SectionHeader_ReceiverSource {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_SectionHeader_ReceiverSource", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_TextBox_HelpTxt_Mac {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_TextBox_HelpTxt_Mac", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_TextBox_HelpTxt_Windows {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_TextBox_HelpTxt_Windows", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Title {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Title", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Tooltip_AllowHDXEngine {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Tooltip_AllowHDXEngine", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Page_Tooltip_UpgradePluginAtLogon {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Page_Tooltip_UpgradePluginAtLogon", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_PathForMacReceiver {
            get {
                return ResourceManager.GetString("ConfigureHTML5_PathForMacReceiver", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_PathForWindowsReceiver {
            get {
                return ResourceManager.GetString("ConfigureHTML5_PathForWindowsReceiver", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Select_File_MacPath {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Select_File_MacPath", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Select_File_Text {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Select_File_Text", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Select_File_Win32 {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Select_File_Win32", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_UpgradeSourceOption_ObrotroWebsite {
            get {
                return ResourceManager.GetString("ConfigureHTML5_UpgradeSourceOption_ObrotroWebsite", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_UpgradeSourceOption_LocalFiles {
            get {
                return ResourceManager.GetString("ConfigureHTML5_UpgradeSourceOption_LocalFiles", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_UpgradeSourceOption_RemoteServer {
            get {
                return ResourceManager.GetString("ConfigureHTML5_UpgradeSourceOption_RemoteServer", resourceCulture);
            }
        }
        
        public static string ConfigureHTML5_Windows_Path_Label_Text {
            get {
                return ResourceManager.GetString("ConfigureHTML5_Windows_Path_Label_Text", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelegation_Disable_Caption {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelegation_Disable_Caption", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelegation_Disable_InfoText {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelegation_Disable_InfoText", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelegation_Enable_Caption {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelegation_Enable_Caption", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelegation_Enable_InfoText {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelegation_Enable_InfoText", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelegation_Page_DisplayName {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelegation_Page_DisplayName", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelegation_Page_TitleText {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelegation_Page_TitleText", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelgation_Dialog_ChkBoxText {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelgation_Dialog_ChkBoxText", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelgation_Dialog_DescriptionText {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelgation_Dialog_DescriptionText", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelgation_Dialog_Title {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelgation_Dialog_Title", resourceCulture);
            }
        }
        
        public static string ConfigureKerberosDelgation_Dialog_WarningText {
            get {
                return ResourceManager.GetString("ConfigureKerberosDelgation_Dialog_WarningText", resourceCulture);
            }
        }
        
        public static string ConfigureMandatoryStore_Dialog_HeaderText_Disable {
            get {
                return ResourceManager.GetString("ConfigureMandatoryStore_Dialog_HeaderText_Disable", resourceCulture);
            }
        }
        
        public static string ConfigureMandatoryStore_Dialog_HeaderText_Enable {
            get {
                return ResourceManager.GetString("ConfigureMandatoryStore_Dialog_HeaderText_Enable", resourceCulture);
            }
        }
        
        public static string ConfigureMandatoryStore_Dialog_Title_Disable {
            get {
                return ResourceManager.GetString("ConfigureMandatoryStore_Dialog_Title_Disable", resourceCulture);
            }
        }
        
        public static string ConfigureMandatoryStore_Dialog_Title_Enable {
            get {
                return ResourceManager.GetString("ConfigureMandatoryStore_Dialog_Title_Enable", resourceCulture);
            }
        }
        
        public static string ConfigureOnlineIntegration_Page_DisplayName {
            get {
                return ResourceManager.GetString("ConfigureOnlineIntegration_Page_DisplayName", resourceCulture);
            }
        }
        
        public static string ConfigureOnlineIntegration_Page_TitleText {
            get {
                return ResourceManager.GetString("ConfigureOnlineIntegration_Page_TitleText", resourceCulture);
            }
        }
        
        public static string ConfigureReceiverWebDialog_Description {
            get {
                return ResourceManager.GetString("ConfigureReceiverWebDialog_Description", resourceCulture);
            }
        }
        
        public static string ConfigureReceiverWebDialog_Title {
            get {
                return ResourceManager.GetString("ConfigureReceiverWebDialog_Title", resourceCulture);
            }
        }
        
        public static string ConfigureSessionSettings_CommunicationAttempts_Label {
            get {
                return ResourceManager.GetString("ConfigureSessionSettings_CommunicationAttempts_Label", resourceCulture);
            }
        }
        
        public static string ConfigureSessionSettings_CommunicationAttempts_Tooltip {
            get {
                return ResourceManager.GetString("ConfigureSessionSettings_CommunicationAttempts_Tooltip", resourceCulture);
            }
        }
        
        public static string ConfigureSessionSettings_CommunicationTimeOutDuration_Label {
            get {
                return ResourceManager.GetString("ConfigureSessionSettings_CommunicationTimeOutDuration_Label", resourceCulture);
            }
        }
        
        public static string ConfigureSessionSettings_CommunicationTimeoutDuration_Minute_Label {
            get {
                return ResourceManager.GetString("ConfigureSessionSettings_CommunicationTimeoutDuration_Minute_Label", resourceCulture);
            }
        }
    }
}
