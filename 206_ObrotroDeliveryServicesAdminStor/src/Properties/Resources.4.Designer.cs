namespace Obrotro.DeliveryServices.Admin.Stores.Properties {
    public partial class Resources {
        
        public static string GatewayImportConfig_AuthTypeSelection_ValidUrl {
            get {
                return ResourceManager.GetString("GatewayImportConfig_AuthTypeSelection_ValidUrl", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_FileSelector_Page_Description {
            get {
                return ResourceManager.GetString("GatewayImportConfig_FileSelector_Page_Description", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_FileSelector_Page_Name {
            get {
                return ResourceManager.GetString("GatewayImportConfig_FileSelector_Page_Name", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_FileSelector_Page_WindowTitle {
            get {
                return ResourceManager.GetString("GatewayImportConfig_FileSelector_Page_WindowTitle", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_PreImportReview_Create_Button_Text {
            get {
                return ResourceManager.GetString("GatewayImportConfig_PreImportReview_Create_Button_Text", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_PreImportReview_Page_Description {
            get {
                return ResourceManager.GetString("GatewayImportConfig_PreImportReview_Page_Description", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_PreImportReview_Page_WindowTitle {
            get {
                return ResourceManager.GetString("GatewayImportConfig_PreImportReview_Page_WindowTitle", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_STAResolver_Create_Button_Text {
            get {
                return ResourceManager.GetString("GatewayImportConfig_STAResolver_Create_Button_Text", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_STAResolver_Page_Description {
            get {
                return ResourceManager.GetString("GatewayImportConfig_STAResolver_Page_Description", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_STAResolver_Page_Name {
            get {
                return ResourceManager.GetString("GatewayImportConfig_STAResolver_Page_Name", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_STAResolver_Page_WindowTitle {
            get {
                return ResourceManager.GetString("GatewayImportConfig_STAResolver_Page_WindowTitle", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_SummaryText {
            get {
                return ResourceManager.GetString("GatewayImportConfig_SummaryText", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_SummaryText_Propagate {
            get {
                return ResourceManager.GetString("GatewayImportConfig_SummaryText_Propagate", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_SummaryTitle {
            get {
                return ResourceManager.GetString("GatewayImportConfig_SummaryTitle", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_WizardCaption {
            get {
                return ResourceManager.GetString("GatewayImportConfig_WizardCaption", resourceCulture);
            }
        }
        
        public static string GatewayImportConfig_WizardPageCreating_ProgressText {
            get {
                return ResourceManager.GetString("GatewayImportConfig_WizardPageCreating_ProgressText", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Dialog_CloseButtonText {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Dialog_CloseButtonText", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Gateway_Overview_Title {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Gateway_Overview_Title", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Multiple_Conflicting_Gateway_Message {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Multiple_Conflicting_Gateway_Message", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Preview_Gateway_Button {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Preview_Gateway_Button", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Preview_Gateway_CreateNew {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Preview_Gateway_CreateNew", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Preview_Gateway_Placeholder {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Preview_Gateway_Placeholder", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_PreviewDialog_DescriptiveText {
            get {
                return ResourceManager.GetString("GatewayImportPreview_PreviewDialog_DescriptiveText", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_Single_Conflicting_Gateway_Message {
            get {
                return ResourceManager.GetString("GatewayImportPreview_Single_Conflicting_Gateway_Message", resourceCulture);
            }
        }
        
        public static string GatewayImportPreview_STA_Table_Title {
            get {
                return ResourceManager.GetString("GatewayImportPreview_STA_Table_Title", resourceCulture);
            }
        }
        
        public static string GatewayReview_Address {
            get {
                return ResourceManager.GetString("GatewayReview_Address", resourceCulture);
            }
        }
        
        public static string GatewayReview_Callback_URL {
            get {
                return ResourceManager.GetString("GatewayReview_Callback_URL", resourceCulture);
            }
        }
        
        public static string GatewayReview_Gateway_Edition {
            get {
                return ResourceManager.GetString("GatewayReview_Gateway_Edition", resourceCulture);
            }
        }
        
        public static string GatewayReview_Gateway_Mode {
            get {
                return ResourceManager.GetString("GatewayReview_Gateway_Mode", resourceCulture);
            }
        }
        
        public static string GatewayReview_Gateway_Type {
            get {
                return ResourceManager.GetString("GatewayReview_Gateway_Type", resourceCulture);
            }
        }
        
        public static string GatewayReview_GSLB_Address {
            get {
                return ResourceManager.GetString("GatewayReview_GSLB_Address", resourceCulture);
            }
        }
        
        public static string GatewayReview_VIP_Address {
            get {
                return ResourceManager.GetString("GatewayReview_VIP_Address", resourceCulture);
            }
        }
        
        public static string Gateways_GatewaysNode_Title {
            get {
                return ResourceManager.GetString("Gateways_GatewaysNode_Title", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_CreateAuthentication_Description {
            get {
                return ResourceManager.GetString("GatewaysMainView_CreateAuthentication_Description", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_CreateAuthentication_Title {
            get {
                return ResourceManager.GetString("GatewaysMainView_CreateAuthentication_Title", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_CreateGateway {
            get {
                return ResourceManager.GetString("GatewaysMainView_CreateGateway", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_EnableAuthenticationMethod_ProgressText {
            get {
                return ResourceManager.GetString("GatewaysMainView_EnableAuthenticationMethod_ProgressText", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_GatewaysNode_Description {
            get {
                return ResourceManager.GetString("GatewaysMainView_GatewaysNode_Description", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_List_DisplayName {
            get {
                return ResourceManager.GetString("GatewaysMainView_List_DisplayName", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_List_GatewayURL {
            get {
                return ResourceManager.GetString("GatewaysMainView_List_GatewayURL", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_List_UsedByStores {
            get {
                return ResourceManager.GetString("GatewaysMainView_List_UsedByStores", resourceCulture);
            }
        }
        
        public static string GatewaysMainView_Warning_AGWontWorkWithoutPassthrough {
            get {
                return ResourceManager.GetString("GatewaysMainView_Warning_AGWontWorkWithoutPassthrough", resourceCulture);
            }
        }
        
        public static string GatewaysOverview_GatewayURL {
            get {
                return ResourceManager.GetString("GatewaysOverview_GatewayURL", resourceCulture);
            }
        }
        
        public static string GatewaysOverview_GatewayVersion {
            get {
                return ResourceManager.GetString("GatewaysOverview_GatewayVersion", resourceCulture);
            }
        }
        
        public static string GeneralSettings_GatewaySettings_Title {
            get {
                return ResourceManager.GetString("GeneralSettings_GatewaySettings_Title", resourceCulture);
            }
        }
        
        public static string GeneralSettings_GeneralSettings_Description {
            get {
                return ResourceManager.GetString("GeneralSettings_GeneralSettings_Description", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_AccessGatewayVersion {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_AccessGatewayVersion", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_ExampleAccessGatewayApplianceCallbackUrl {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_ExampleAccessGatewayApplianceCallbackUrl", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_ExampleApplianceCallbackUrl {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_ExampleApplianceCallbackUrl", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_ExampleGatewayAddress {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_ExampleGatewayAddress", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_GeneralSettingsAccessGatewayUrl {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_GeneralSettingsAccessGatewayUrl", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_GeneralSettingsDeploymentMode {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_GeneralSettingsDeploymentMode", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_GeneralSettingsDisplayName {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_GeneralSettingsDisplayName", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_GeneralSettingsGatewayUrl {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_GeneralSettingsGatewayUrl", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_IPAddress_Optional {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_IPAddress_Optional", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_IPAddress_Required {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_IPAddress_Required", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_LogonType {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_LogonType", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_LogonType_PasswordlessSSOWarning {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_LogonType_PasswordlessSSOWarning", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_LogonType_Tooltip {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_LogonType_Tooltip", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SetServerAsAGEE {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SetServerAsAGEE", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SilentAuthCallbackURL {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SilentAuthCallbackURL", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SilentAuthCallbackURL_Optional {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SilentAuthCallbackURL_Optional", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SilentAuthCallbackURL_Required {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SilentAuthCallbackURL_Required", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SilentAuthCallbackURL_Tooltip {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SilentAuthCallbackURL_Tooltip", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SmartAccessDisabled_Tooltip {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SmartAccessDisabled_Tooltip", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SmartCardFallback {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SmartCardFallback", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_SubnetIPAddress_HintText {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_SubnetIPAddress_HintText", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_UsageOrRole {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_UsageOrRole", resourceCulture);
            }
        }
        
        public static string GeneralSettingsControl_UsageORRole_InfoText {
            get {
                return ResourceManager.GetString("GeneralSettingsControl_UsageORRole_InfoText", resourceCulture);
            }
        }
        
        public static string HDXGateways_NewGateway_Text {
            get {
                return ResourceManager.GetString("HDXGateways_NewGateway_Text", resourceCulture);
            }
        }
        
        public static string HDXGateways_NoGatewayDirectAccess_Text {
            get {
                return ResourceManager.GetString("HDXGateways_NoGatewayDirectAccess_Text", resourceCulture);
            }
        }
        
        public static string HDXGateways_NotSet_Text {
            get {
                return ResourceManager.GetString("HDXGateways_NotSet_Text", resourceCulture);
            }
        }
        
        public static string HideStoreViewModel_OkBtn {
            get {
                return ResourceManager.GetString("HideStoreViewModel_OkBtn", resourceCulture);
            }
        }
        
        public static string HideStoreViewModel_Title {
            get {
                return ResourceManager.GetString("HideStoreViewModel_Title", resourceCulture);
            }
        }
        
        public static string HideStoreViewModel_Warning_Description {
            get {
                return ResourceManager.GetString("HideStoreViewModel_Warning_Description", resourceCulture);
            }
        }
        
        public static string HideStoreViewModel_Warning_Message {
            get {
                return ResourceManager.GetString("HideStoreViewModel_Warning_Message", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_FileBrowseButton_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_FileBrowseButton_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_SelectConfigLabel_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_SelectConfigLabel_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_SelectVServerLabel_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_SelectVServerLabel_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_VServerImported_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_VServerImported_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_VServerInvalidCertificate_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_VServerInvalidCertificate_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_VServerReadyForImport_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_VServerReadyForImport_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_VServerUnimportable_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_VServerUnimportable_Text", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVServerDialog_ZipFile_LabelText {
            get {
                return ResourceManager.GetString("ImportAndSelectVServerDialog_ZipFile_LabelText", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVserverViewModel_InvalidReason_FileNotFound {
            get {
                return ResourceManager.GetString("ImportAndSelectVserverViewModel_InvalidReason_FileNotFound", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVserverViewModel_InvalidReason_ImportFailure {
            get {
                return ResourceManager.GetString("ImportAndSelectVserverViewModel_InvalidReason_ImportFailure", resourceCulture);
            }
        }
        
        public static string ImportAndSelectVserverViewModel_WindowTitle_Text {
            get {
                return ResourceManager.GetString("ImportAndSelectVserverViewModel_WindowTitle_Text", resourceCulture);
            }
        }
        
        public static string IntegratedWindowsAuthentication_WarningMessage {
            get {
                return ResourceManager.GetString("IntegratedWindowsAuthentication_WarningMessage", resourceCulture);
            }
        }
        
        public static string LegacySupport_SetPasswordChangeOptionForAllPnaStoreError {
            get {
                return ResourceManager.GetString("LegacySupport_SetPasswordChangeOptionForAllPnaStoreError", resourceCulture);
            }
        }
        
        public static string ListStringItemSeparator {
            get {
                return ResourceManager.GetString("ListStringItemSeparator", resourceCulture);
            }
        }
        
        public static string LogonType_Domain {
            get {
                return ResourceManager.GetString("LogonType_Domain", resourceCulture);
            }
        }
        
        public static string LogonType_DomainAndRSA {
            get {
                return ResourceManager.GetString("LogonType_DomainAndRSA", resourceCulture);
            }
        }
        
        public static string LogonType_GatewayKnows {
            get {
                return ResourceManager.GetString("LogonType_GatewayKnows", resourceCulture);
            }
        }
        
        public static string LogonType_HDXOnlyGateway {
            get {
                return ResourceManager.GetString("LogonType_HDXOnlyGateway", resourceCulture);
            }
        }
        
        public static string LogonType_None {
            get {
                return ResourceManager.GetString("LogonType_None", resourceCulture);
            }
        }
        
        public static string LogonType_RSA {
            get {
                return ResourceManager.GetString("LogonType_RSA", resourceCulture);
            }
        }
        
        public static string LogonType_SmartCard {
            get {
                return ResourceManager.GetString("LogonType_SmartCard", resourceCulture);
            }
        }
        
        public static string LogonType_SmartCard_Domain {
            get {
                return ResourceManager.GetString("LogonType_SmartCard_Domain", resourceCulture);
            }
        }
        
        public static string LogonType_SmartCard_DomainAndRSA {
            get {
                return ResourceManager.GetString("LogonType_SmartCard_DomainAndRSA", resourceCulture);
            }
        }
        
        public static string LogonType_SmartCard_NoFallback {
            get {
                return ResourceManager.GetString("LogonType_SmartCard_NoFallback", resourceCulture);
            }
        }
        
        public static string LogonType_SmartCard_RSA {
            get {
                return ResourceManager.GetString("LogonType_SmartCard_RSA", resourceCulture);
            }
        }
        
        public static string LogonType_SmartCard_SMS {
            get {
                return ResourceManager.GetString("LogonType_SmartCard_SMS", resourceCulture);
            }
        }
        
        public static string LogonType_SMS {
            get {
                return ResourceManager.GetString("LogonType_SMS", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Category {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Category", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Category_DisplayText {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Category_DisplayText", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Category_HelpText {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Category_HelpText", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Keywords {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Keywords", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Keywords_DisplayText {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Keywords_DisplayText", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Keywords_HelpText {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Keywords_HelpText", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Names {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Names", resourceCulture);
            }
        }
        
        public static string ManageAppGroup_AppGroupOptions_Names_DisplayText {
            get {
                return ResourceManager.GetString("ManageAppGroup_AppGroupOptions_Names_DisplayText", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_ButtonText_Add {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_ButtonText_Add", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_ButtonText_Remove {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_ButtonText_Remove", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_ColumnHeader_BasedOn {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_ColumnHeader_BasedOn", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_ColumnHeader_Content {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_ColumnHeader_Content", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_ColumnHeader_Name {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_ColumnHeader_Name", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_Description_Text {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_Description_Text", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_DescriptionText_Extended {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_DescriptionText_Extended", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_Display_Text {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_Display_Text", resourceCulture);
            }
        }
        
        public static string ManageAppGroupsPage_Title_Text {
            get {
                return ResourceManager.GetString("ManageAppGroupsPage_Title_Text", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethods_Page_DescriptionText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethods_Page_DescriptionText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethods_Page_DisplayName {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethods_Page_DisplayName", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethods_Page_TitleText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethods_Page_TitleText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_AreYouSurePrompt_Text {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_AreYouSurePrompt_Text", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_ConfigureButtonText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_ConfigureButtonText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_Confirmation {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_Confirmation", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_CreateNewAuth_Description {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_CreateNewAuth_Description", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_CreateNewAuth_Prompt {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_CreateNewAuth_Prompt", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_CreateNewAuth_Title {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_CreateNewAuth_Title", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_Description {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_Description", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_EnableAtLeastOneAuthMethod {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_EnableAtLeastOneAuthMethod", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_MethodsChanged_DescriptionText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_MethodsChanged_DescriptionText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_MethodsChanged_Prompt_FormatText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_MethodsChanged_Prompt_FormatText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_MethodsChanged_TitleText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_MethodsChanged_TitleText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_SharedAuthInfoText_Line2 {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_SharedAuthInfoText_Line2", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_StoreDedicatedAuth_TitleText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_StoreDedicatedAuth_TitleText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_StoreSharingAuth_TitleText {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_StoreSharingAuth_TitleText", resourceCulture);
            }
        }
        
        public static string ManageAuthenticationMethodsDialog_Title {
            get {
                return ResourceManager.GetString("ManageAuthenticationMethodsDialog_Title", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_Description {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_Description", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_ExternalBeacons {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_ExternalBeacons", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_InternalBeacon {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_InternalBeacon", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_InternalBeacon_ExampleAddress {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_InternalBeacon_ExampleAddress", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_InternalBeacon_SpecifyBeaconAddress {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_InternalBeacon_SpecifyBeaconAddress", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_InternalBeacon_UseServiceUrl {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_InternalBeacon_UseServiceUrl", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_InternalBeacon_YouMustSpecifyAValidUrl {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_InternalBeacon_YouMustSpecifyAValidUrl", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_WindowTitle {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_WindowTitle", resourceCulture);
            }
        }
        
        public static string ManageBeaconsDialog_YouMustConfigureAtLeastTwoExternalBeacons {
            get {
                return ResourceManager.GetString("ManageBeaconsDialog_YouMustConfigureAtLeastTwoExternalBeacons", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_AdvancedDescription {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_AdvancedDescription", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_AdvancedTitle {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_AdvancedTitle", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_AggregationGroupsDescription {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_AggregationGroupsDescription", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_CancelMessageBox_Message {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_CancelMessageBox_Message", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_CancelMessageBox_Title {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_CancelMessageBox_Title", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_CancelMessageBox_WindowTitle {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_CancelMessageBox_WindowTitle", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_Description {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_Description", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_Title {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_Title", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UnauthenticatedStore_HintText {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UnauthenticatedStore_HintText", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UserMappingsButton_ConfigureText {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsButton_ConfigureText", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UserMappingsButton_EditText {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsButton_EditText", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UserMappingsClearButton_Text {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsClearButton_Text", resourceCulture);
            }
        }
        
        public static string ManageDeliveryControllersDialog_UserMappingsConfiguredText {
            get {
                return ResourceManager.GetString("ManageDeliveryControllersDialog_UserMappingsConfiguredText", resourceCulture);
            }
        }
    }
}
