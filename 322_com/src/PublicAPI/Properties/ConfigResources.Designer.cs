namespace PublicAPI.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ConfigResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PublicAPI.Properties.ConfigResources", typeof(ConfigResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccountDisabled {
            get {
                return ResourceManager.GetString("AccountDisabled", resourceCulture);
            }
        }
        
        public static string AccountLockedOut {
            get {
                return ResourceManager.GetString("AccountLockedOut", resourceCulture);
            }
        }
        
        public static string AdditionalInfoLink {
            get {
                return ResourceManager.GetString("AdditionalInfoLink", resourceCulture);
            }
        }
        
        public static string AddToTrustedSitesButtonCaption {
            get {
                return ResourceManager.GetString("AddToTrustedSitesButtonCaption", resourceCulture);
            }
        }
        
        public static string AdvancedWizardButtonCaption {
            get {
                return ResourceManager.GetString("AdvancedWizardButtonCaption", resourceCulture);
            }
        }
        
        public static string AllApplications {
            get {
                return ResourceManager.GetString("AllApplications", resourceCulture);
            }
        }
        
        public static string AlreadyInstalled {
            get {
                return ResourceManager.GetString("AlreadyInstalled", resourceCulture);
            }
        }
        
        public static string AnonymousAuthAndRoamingUserEnabled {
            get {
                return ResourceManager.GetString("AnonymousAuthAndRoamingUserEnabled", resourceCulture);
            }
        }
        
        public static string AppListLinkColor {
            get {
                return ResourceManager.GetString("AppListLinkColor", resourceCulture);
            }
        }
        
        public static string AppRemoved {
            get {
                return ResourceManager.GetString("AppRemoved", resourceCulture);
            }
        }

        public static string AssignedDesktopReady {
            get {
                return ResourceManager.GetString("AssignedDesktopReady", resourceCulture);
            }
        }

        public static string AuthPairKeyWidth {
            get {
                return ResourceManager.GetString("AuthPairKeyWidth", resourceCulture);
            }
        }
        
        public static string AutoWizardButtonCaption {
            get {
                return ResourceManager.GetString("AutoWizardButtonCaption", resourceCulture);
            }
        }
        
        public static string BootstrapLoadError {
            get {
                return ResourceManager.GetString("BootstrapLoadError", resourceCulture);
            }
        }
        
        public static string BreadcrumbWrapLimit {
            get {
                return ResourceManager.GetString("BreadcrumbWrapLimit", resourceCulture);
            }
        }
        
        public static string ButtonWidth_addToTrustedSites {
            get {
                return ResourceManager.GetString("ButtonWidth_addToTrustedSites", resourceCulture);
            }
        }
        
        public static string ButtonWidth_Apply_Cancel_OK {
            get {
                return ResourceManager.GetString("ButtonWidth_Apply_Cancel_OK", resourceCulture);
            }
        }
        
        public static string ButtonWidth_Back {
            get {
                return ResourceManager.GetString("ButtonWidth_Back", resourceCulture);
            }
        }
        
        public static string ButtonWidth_Cancel_LogIn {
            get {
                return ResourceManager.GetString("ButtonWidth_Cancel_LogIn", resourceCulture);
            }
        }
        
        public static string ButtonWidth_Cancel_OK {
            get {
                return ResourceManager.GetString("ButtonWidth_Cancel_OK", resourceCulture);
            }
        }
        
        public static string ButtonWidth_changepwd {
            get {
                return ResourceManager.GetString("ButtonWidth_changepwd", resourceCulture);
            }
        }
        
        public static string ButtonWidth_DAC_Cancel_OK {
            get {
                return ResourceManager.GetString("ButtonWidth_DAC_Cancel_OK", resourceCulture);
            }
        }
        
        public static string ButtonWidth_DAC_ChangePwd {
            get {
                return ResourceManager.GetString("ButtonWidth_DAC_ChangePwd", resourceCulture);
            }
        }
        
        public static string ButtonWidth_DAC_Login {
            get {
                return ResourceManager.GetString("ButtonWidth_DAC_Login", resourceCulture);
            }
        }
        
        public static string ButtonWidth_DAC_ReturnToLogon {
            get {
                return ResourceManager.GetString("ButtonWidth_DAC_ReturnToLogon", resourceCulture);
            }
        }

        public static string ButtonWidth_Force_Restart {
            get {
                return ResourceManager.GetString("ButtonWidth_Force_Restart", resourceCulture);
            }
        }
        
        public static string ButtonWidth_Login {
            get {
                return ResourceManager.GetString("ButtonWidth_Login", resourceCulture);
            }
        }
        
        public static string ButtonWidth_Proceed_To_Login {
            get {
                return ResourceManager.GetString("ButtonWidth_Proceed_To_Login", resourceCulture);
            }
        }
        
        public static string ButtonWidth_ReturnToLogon {
            get {
                return ResourceManager.GetString("ButtonWidth_ReturnToLogon", resourceCulture);
            }
        }
        
        public static string ButtonWidth_runAdvancedWizard {
            get {
                return ResourceManager.GetString("ButtonWidth_runAdvancedWizard", resourceCulture);
            }
        }
        
        public static string ButtonWidth_runAutoWizard {
            get {
                return ResourceManager.GetString("ButtonWidth_runAutoWizard", resourceCulture);
            }
        }
        
        public static string ChangePasswordNowOrAtLogin {
            get {
                return ResourceManager.GetString("ChangePasswordNowOrAtLogin", resourceCulture);
            }
        }
        
        public static string Obrotro {
            get {
                return ResourceManager.GetString("Obrotro", resourceCulture);
            }
        }
        
        public static string ObrotroClientSite {
            get {
                return ResourceManager.GetString("ObrotroClientSite", resourceCulture);
            }
        }
        
        public static string Client {
            get {
                return ResourceManager.GetString("Client", resourceCulture);
            }
        }
        
        public static string ClientAddressMapError {
            get {
                return ResourceManager.GetString("ClientAddressMapError", resourceCulture);
            }
        }
        
        public static string ClientProxyMapError {
            get {
                return ResourceManager.GetString("ClientProxyMapError", resourceCulture);
            }
        }
        
        public static string ClientType {
            get {
                return ResourceManager.GetString("ClientType", resourceCulture);
            }
        }
        
        public static string ColumnWidth_DAC_ChangePwdControl {
            get {
                return ResourceManager.GetString("ColumnWidth_DAC_ChangePwdControl", resourceCulture);
            }
        }
        
        public static string ColumnWidth_DAC_ChangePwdLabel {
            get {
                return ResourceManager.GetString("ColumnWidth_DAC_ChangePwdLabel", resourceCulture);
            }
        }
        
        public static string ColumnWidth_DAC_LoginControl {
            get {
                return ResourceManager.GetString("ColumnWidth_DAC_LoginControl", resourceCulture);
            }
        }
        
        public static string ColumnWidth_DAC_LoginLabel {
            get {
                return ResourceManager.GetString("ColumnWidth_DAC_LoginLabel", resourceCulture);
            }
        }
        
        public static string CredentialsExpired {
            get {
                return ResourceManager.GetString("CredentialsExpired", resourceCulture);
            }
        }

        public static string CredentialsMustChange {
            get {
                return ResourceManager.GetString("CredentialsMustChange", resourceCulture);
            }
        }

        public static string CurrentlySelectedClient {
            get {
                return ResourceManager.GetString("CurrentlySelectedClient", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string DefaultProductName {
            get {
                return ResourceManager.GetString("DefaultProductName", resourceCulture);
            }
        }
        
        public static string DefaultSearchResultsPerPage {
            get {
                return ResourceManager.GetString("DefaultSearchResultsPerPage", resourceCulture);
            }
        }
        
        public static string DelayedLaunchReady {
            get {
                return ResourceManager.GetString("DelayedLaunchReady", resourceCulture);
            }
        }
        
        public static string DelayedLaunchWait {
            get {
                return ResourceManager.GetString("DelayedLaunchWait", resourceCulture);
            }
        }
        
        public static string DesktopProductName {
            get {
                return ResourceManager.GetString("DesktopProductName", resourceCulture);
            }
        }
        
        public static string DesktopRetryRequired {
            get {
                return ResourceManager.GetString("DesktopRetryRequired", resourceCulture);
            }
        }
        
        public static string DisconnectedApplicationsOnly {
            get {
                return ResourceManager.GetString("DisconnectedApplicationsOnly", resourceCulture);
            }
        }
        
        public static string DownloadClientsFrom {
            get {
                return ResourceManager.GetString("DownloadClientsFrom", resourceCulture);
            }
        }

        public static string DualNone {
            get {
                return ResourceManager.GetString("DualNone", resourceCulture);
            }
        }
        
        public static string DualOneNone {
            get {
                return ResourceManager.GetString("DualOneNone", resourceCulture);
            }
        }
        
        public static string DualUpgrade {
            get {
                return ResourceManager.GetString("DualUpgrade", resourceCulture);
            }
        }

        public static string DuplicateFarmGroupName {
            get {
                return ResourceManager.GetString("DuplicateFarmGroupName", resourceCulture);
            }
        }
        
        public static string DuplicateFarmName {
            get {
                return ResourceManager.GetString("DuplicateFarmName", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorIdText {
            get {
                return ResourceManager.GetString("ErrorIdText", resourceCulture);
            }
        }
        
        public static string FailedToFindRDPClient {
            get {
                return ResourceManager.GetString("FailedToFindRDPClient", resourceCulture);
            }
        }
        
        public static string FilteringIllegalKeywords {
            get {
                return ResourceManager.GetString("FilteringIllegalKeywords", resourceCulture);
            }
        }
        
        public static string FilteringInvalidCharacters {
            get {
                return ResourceManager.GetString("FilteringInvalidCharacters", resourceCulture);
            }
        }
        
        public static string FontFace {
            get {
                return ResourceManager.GetString("FontFace", resourceCulture);
            }
        }
        
        public static string FontSizeAGEmbedded {
            get {
                return ResourceManager.GetString("FontSizeAGEmbedded", resourceCulture);
            }
        }
        
        public static string FontSizeBase {
            get {
                return ResourceManager.GetString("FontSizeBase", resourceCulture);
            }
        }
        
        public static string FontSizeLarge {
            get {
                return ResourceManager.GetString("FontSizeLarge", resourceCulture);
            }
        }
        
        public static string FontSizeSmall {
            get {
                return ResourceManager.GetString("FontSizeSmall", resourceCulture);
            }
        }
        
        public static string FontSizeXLarge {
            get {
                return ResourceManager.GetString("FontSizeXLarge", resourceCulture);
            }
        }
        
        public static string FontSizeXSmall {
            get {
                return ResourceManager.GetString("FontSizeXSmall", resourceCulture);
            }
        }
        
        public static string GeneralAppLaunchError {
            get {
                return ResourceManager.GetString("GeneralAppLaunchError", resourceCulture);
            }
        }
        
        public static string GroupsNotAssignedToFarm {
            get {
                return ResourceManager.GetString("GroupsNotAssignedToFarm", resourceCulture);
            }
        }
        
        public static string GroupsNotAssignedToFarms {
            get {
                return ResourceManager.GetString("GroupsNotAssignedToFarms", resourceCulture);
            }
        }
        
        public static string HeadingImage {
            get {
                return ResourceManager.GetString("HeadingImage", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string HelpIconAltText {
            get {
                return ResourceManager.GetString("HelpIconAltText", resourceCulture);
            }
        }
        
        public static string HighBandwidth {
            get {
                return ResourceManager.GetString("HighBandwidth", resourceCulture);
            }
        }
        
        public static string Ica_Java {
            get {
                return ResourceManager.GetString("Ica-Java", resourceCulture);
            }
        }
        
        public static string Ica_Local {
            get {
                return ResourceManager.GetString("Ica-Local", resourceCulture);
            }
        }
        
        public static string ICAConnectionCenter {
            get {
                return ResourceManager.GetString("ICAConnectionCenter", resourceCulture);
            }
        }

        public static string IconViewMaxResourceNameLength {
            get {
                return ResourceManager.GetString("IconViewMaxResourceNameLength", resourceCulture);
            }
        }

        public static string IMsRdpClient_ExtendedDisconnectReason_2 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-2", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_256 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-256", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_257 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-257", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_258 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-258", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_259 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-259", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_260 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-260", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_261 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-261", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_262 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-262", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_263 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-263", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_264 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-264", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_265 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-265", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_266 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-266", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_3 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-3", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_4 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-4", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_4096 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-4096", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_5 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-5", resourceCulture);
            }
        }

        public static string IMsRdpClient_ExtendedDisconnectReason_6 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-6", resourceCulture);
            }
        }

        public static string IMsRdpClient_ExtendedDisconnectReason_7 {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-7", resourceCulture);
            }
        }
        
        public static string IMsRdpClient_ExtendedDisconnectReason_Unknown {
            get {
                return ResourceManager.GetString("IMsRdpClient-ExtendedDisconnectReason-Unknown", resourceCulture);
            }
        }

        public static string IMsTscAxEvents_OnDisconnected_0 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-0", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1028 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1028", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1030 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1030", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1032 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1032", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1286 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1286", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1288 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1288", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1540 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1540", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1542 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1542", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1544 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1544", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1796 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1796", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_1798 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-1798", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_2052 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2052", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_2056 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2056", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_2308 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2308", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_2310 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2310", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_2312 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2312", resourceCulture);
            }
        }

        public static string IMsTscAxEvents_OnDisconnected_2566 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2566", resourceCulture);
            }
        }

        public static string IMsTscAxEvents_OnDisconnected_260 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-260", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_262 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-262", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_264 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-264", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_2822 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-2822", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_3078 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-3078", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_516 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-516", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_518 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-518", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_520 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-520", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_772 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-772", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_774 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-774", resourceCulture);
            }
        }

        public static string IMsTscAxEvents_OnDisconnected_776 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-776", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnDisconnected_Unknown {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnDisconnected-Unknown", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_0 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-0", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_1 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-1", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_100 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-100", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_2 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-2", resourceCulture);
            }
        }

        public static string IMsTscAxEvents_OnFatalError_3 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-3", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_4 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-4", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_5 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-5", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_6 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-6", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_7 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-7", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnFatalError_Unknown {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnFatalError-Unknown", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnWarning_1 {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnWarning-1", resourceCulture);
            }
        }
        
        public static string IMsTscAxEvents_OnWarning_Unknown {
            get {
                return ResourceManager.GetString("IMsTscAxEvents-OnWarning-Unknown", resourceCulture);
            }
        }

        public static string IncorrectZone {
            get {
                return ResourceManager.GetString("IncorrectZone", resourceCulture);
            }
        }

        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }

        public static string InvalidACP {
            get {
                return ResourceManager.GetString("InvalidACP", resourceCulture);
            }
        }
        
        public static string InvalidAddressCondition {
            get {
                return ResourceManager.GetString("InvalidAddressCondition", resourceCulture);
            }
        }
        
        public static string InvalidAddressTranslationMap {
            get {
                return ResourceManager.GetString("InvalidAddressTranslationMap", resourceCulture);
            }
        }
        
        public static string InvalidAddressType {
            get {
                return ResourceManager.GetString("InvalidAddressType", resourceCulture);
            }
        }
        
        public static string InvalidAGAuthMethod {
            get {
                return ResourceManager.GetString("InvalidAGAuthMethod", resourceCulture);
            }
        }
        
        public static string InvalidAGEWebServiceURL {
            get {
                return ResourceManager.GetString("InvalidAGEWebServiceURL", resourceCulture);
            }
        }
        
        public static string InvalidAlternateAddress {
            get {
                return ResourceManager.GetString("InvalidAlternateAddress", resourceCulture);
            }
        }

        public static string InvalidAppAccessMethod {
            get {
                return ResourceManager.GetString("InvalidAppAccessMethod", resourceCulture);
            }
        }
        
        public static string InvalidAppTabCombination {
            get {
                return ResourceManager.GetString("InvalidAppTabCombination", resourceCulture);
            }
        }
        
        public static string InvalidAppTabIdentifier {
            get {
                return ResourceManager.GetString("InvalidAppTabIdentifier", resourceCulture);
            }
        }
        
        public static string InvalidAuthMethods {
            get {
                return ResourceManager.GetString("InvalidAuthMethods", resourceCulture);
            }
        }
        
        public static string InvalidBackgroundHealthCheckPollingPeriod {
            get {
                return ResourceManager.GetString("InvalidBackgroundHealthCheckPollingPeriod", resourceCulture);
            }
        }
        
        public static string InvalidBandwidthConfiguration {
            get {
                return ResourceManager.GetString("InvalidBandwidthConfiguration", resourceCulture);
            }
        }
        
        public static string InvalidBrandingImageURL {
            get {
                return ResourceManager.GetString("InvalidBrandingImageURL", resourceCulture);
            }
        }
        
        public static string InvalidBypassDuration {
            get {
                return ResourceManager.GetString("InvalidBypassDuration", resourceCulture);
            }
        }

        public static string InvalidCertRevocationPolicy {
            get {
                return ResourceManager.GetString("InvalidCertRevocationPolicy", resourceCulture);
            }
        }
        
        public static string InvalidClientSettings {
            get {
                return ResourceManager.GetString("InvalidClientSettings", resourceCulture);
            }
        }
        
        public static string InvalidClientType {
            get {
                return ResourceManager.GetString("InvalidClientType", resourceCulture);
            }
        }
        
        public static string InvalidConfSource {
            get {
                return ResourceManager.GetString("InvalidConfSource", resourceCulture);
            }
        }
        
        public static string InvalidContentBgImageURL {
            get {
                return ResourceManager.GetString("InvalidContentBgImageURL", resourceCulture);
            }
        }
        
        public static string InvalidCredentialFormat {
            get {
                return ResourceManager.GetString("InvalidCredentialFormat", resourceCulture);
            }
        }
        
        public static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        public static string InvalidDefaultAppAccessMethod {
            get {
                return ResourceManager.GetString("InvalidDefaultAppAccessMethod", resourceCulture);
            }
        }
        
        public static string InvalidDefaultViewStyle {
            get {
                return ResourceManager.GetString("InvalidDefaultViewStyle", resourceCulture);
            }
        }
        
        public static string InvalidDurationSeconds {
            get {
                return ResourceManager.GetString("InvalidDurationSeconds", resourceCulture);
            }
        }

        public static string InvalidEmbeddedSmartCardSSOPinTimeout {
            get {
                return ResourceManager.GetString("InvalidEmbeddedSmartCardSSOPinTimeout", resourceCulture);
            }
        }

        public static string InvalidErrorCallbackURL {
            get {
                return ResourceManager.GetString("InvalidErrorCallbackURL", resourceCulture);
            }
        }
        
        public static string InvalidFailureDuration {
            get {
                return ResourceManager.GetString("InvalidFailureDuration", resourceCulture);
            }
        }
        
        public static string InvalidFarmNumber {
            get {
                return ResourceManager.GetString("InvalidFarmNumber", resourceCulture);
            }
        }
        
        public static string InvalidGroupName {
            get {
                return ResourceManager.GetString("InvalidGroupName", resourceCulture);
            }
        }
        
        public static string InvalidHeadingHomePageURL {
            get {
                return ResourceManager.GetString("InvalidHeadingHomePageURL", resourceCulture);
            }
        }
        
        public static string InvalidHeadingImageURL {
            get {
                return ResourceManager.GetString("InvalidHeadingImageURL", resourceCulture);
            }
        }
        
        public static string InvalidHighColorIconSize {
            get {
                return ResourceManager.GetString("InvalidHighColorIconSize", resourceCulture);
            }
        }
        
        public static string InvalidIcaFileSigningHashAlgorithm {
            get {
                return ResourceManager.GetString("InvalidIcaFileSigningHashAlgorithm", resourceCulture);
            }
        }
        
        public static string InvalidInstallCaption {
            get {
                return ResourceManager.GetString("InvalidInstallCaption", resourceCulture);
            }
        }
        
        public static string InvalidJavaFallback {
            get {
                return ResourceManager.GetString("InvalidJavaFallback", resourceCulture);
            }
        }
        
        public static string InvalidJavaPackage {
            get {
                return ResourceManager.GetString("InvalidJavaPackage", resourceCulture);
            }
        }
        
        public static string InvalidKeyPassthroughOption {
            get {
                return ResourceManager.GetString("InvalidKeyPassthroughOption", resourceCulture);
            }
        }
        
        public static string InvalidLayoutMode {
            get {
                return ResourceManager.GetString("InvalidLayoutMode", resourceCulture);
            }
        }
        
        public static string InvalidLayoutType {
            get {
                return ResourceManager.GetString("InvalidLayoutType", resourceCulture);
            }
        }
        
        public static string InvalidLogInterval {
            get {
                return ResourceManager.GetString("InvalidLogInterval", resourceCulture);
            }
        }
        
        public static string InvalidLogIntervalFormat {
            get {
                return ResourceManager.GetString("InvalidLogIntervalFormat", resourceCulture);
            }
        }
        
        public static string InvalidLogLimit {
            get {
                return ResourceManager.GetString("InvalidLogLimit", resourceCulture);
            }
        }
        
        public static string InvalidLogLimitFormat {
            get {
                return ResourceManager.GetString("InvalidLogLimitFormat", resourceCulture);
            }
        }
        
        public static string InvalidLogonHours {
            get {
                return ResourceManager.GetString("InvalidLogonHours", resourceCulture);
            }
        }
        
        public static string InvalidMultiFarmAuthentication {
            get {
                return ResourceManager.GetString("InvalidMultiFarmAuthentication", resourceCulture);
            }
        }
        
        public static string InvalidMultiLaunchTimeout {
            get {
                return ResourceManager.GetString("InvalidMultiLaunchTimeout", resourceCulture);
            }
        }
        
        public static string InvalidNavCurrentLinkBackgroundImageURL {
            get {
                return ResourceManager.GetString("InvalidNavCurrentLinkBackgroundImageURL", resourceCulture);
            }
        }
        
        public static string InvalidNavLinkBackgroundImageURL {
            get {
                return ResourceManager.GetString("InvalidNavLinkBackgroundImageURL", resourceCulture);
            }
        }
        
        public static string InvalidNDSServerName {
            get {
                return ResourceManager.GetString("InvalidNDSServerName", resourceCulture);
            }
        }
        
        public static string InvalidOnOff {
            get {
                return ResourceManager.GetString("InvalidOnOff", resourceCulture);
            }
        }
        
        public static string InvalidOnOffWithConfigKey {
            get {
                return ResourceManager.GetString("InvalidOnOffWithConfigKey", resourceCulture);
            }
        }
        
        public static string InvalidPasswordExpiryWarningPeriod {
            get {
                return ResourceManager.GetString("InvalidPasswordExpiryWarningPeriod", resourceCulture);
            }
        }
        
        public static string InvalidPasswordIntegration {
            get {
                return ResourceManager.GetString("InvalidPasswordIntegration", resourceCulture);
            }
        }
        
        public static string InvalidPNACPMethod {
            get {
                return ResourceManager.GetString("InvalidPNACPMethod", resourceCulture);
            }
        }
        
        public static string InvalidProxyType {
            get {
                return ResourceManager.GetString("InvalidProxyType", resourceCulture);
            }
        }
        
        public static string InvalidRadeSessionURL {
            get {
                return ResourceManager.GetString("InvalidRadeSessionURL", resourceCulture);
            }
        }
        
        public static string InvalidRDPWindowSize {
            get {
                return ResourceManager.GetString("InvalidRDPWindowSize", resourceCulture);
            }
        }
        
        public static string InvalidReconnectOption {
            get {
                return ResourceManager.GetString("InvalidReconnectOption", resourceCulture);
            }
        }
        
        public static string InvalidRecoveryDelay {
            get {
                return ResourceManager.GetString("InvalidRecoveryDelay", resourceCulture);
            }
        }
        
        public static string InvalidRetryDelay {
            get {
                return ResourceManager.GetString("InvalidRetryDelay", resourceCulture);
            }
        }
        
        public static string InvalidRetryMaximum {
            get {
                return ResourceManager.GetString("InvalidRetryMaximum", resourceCulture);
            }
        }
        
        public static string InvalidRetryMultiplier {
            get {
                return ResourceManager.GetString("InvalidRetryMultiplier", resourceCulture);
            }
        }
        
        public static string InvalidSelfServiceURL {
            get {
                return ResourceManager.GetString("InvalidSelfServiceURL", resourceCulture);
            }
        }
        
        public static string InvalidServerCommunicationAttempts {
            get {
                return ResourceManager.GetString("InvalidServerCommunicationAttempts", resourceCulture);
            }
        }
        
        public static string InvalidServicePort {
            get {
                return ResourceManager.GetString("InvalidServicePort", resourceCulture);
            }
        }
        
        public static string InvalidSGPort {
            get {
                return ResourceManager.GetString("InvalidSGPort", resourceCulture);
            }
        }
        
        public static string InvalidShowPasswordExpiryWarning {
            get {
                return ResourceManager.GetString("InvalidShowPasswordExpiryWarning", resourceCulture);
            }
        }
        
        public static string InvalidSSLConnMode {
            get {
                return ResourceManager.GetString("InvalidSSLConnMode", resourceCulture);
            }
        }
        
        public static string InvalidSTAURL {
            get {
                return ResourceManager.GetString("InvalidSTAURL", resourceCulture);
            }
        }
        
        public static string InvalidSubnet {
            get {
                return ResourceManager.GetString("InvalidSubnet", resourceCulture);
            }
        }
        
        public static string InvalidTimeout {
            get {
                return ResourceManager.GetString("InvalidTimeout", resourceCulture);
            }
        }
        
        public static string InvalidTransport {
            get {
                return ResourceManager.GetString("InvalidTransport", resourceCulture);
            }
        }
        
        public static string InvalidTriState {
            get {
                return ResourceManager.GetString("InvalidTriState", resourceCulture);
            }
        }
        
        public static string InvalidUIBranding {
            get {
                return ResourceManager.GetString("InvalidUIBranding", resourceCulture);
            }
        }
        
        public static string InvalidViewStyle {
            get {
                return ResourceManager.GetString("InvalidViewStyle", resourceCulture);
            }
        }
        
        public static string InvalidWebSessionTimeout {
            get {
                return ResourceManager.GetString("InvalidWebSessionTimeout", resourceCulture);
            }
        }
        
        public static string InvalidXmlFromServer {
            get {
                return ResourceManager.GetString("InvalidXmlFromServer", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string LaunchFrameTitle {
            get {
                return ResourceManager.GetString("LaunchFrameTitle", resourceCulture);
            }
        }
        
        public static string LaunchInFramesNotAllowed {
            get {
                return ResourceManager.GetString("LaunchInFramesNotAllowed", resourceCulture);
            }
        }
        
        public static string LGBreadcrumbWrapLimit {
            get {
                return ResourceManager.GetString("LGBreadcrumbWrapLimit", resourceCulture);
            }
        }
        
        public static string LGButtonWidth_Apply_Cancel_OK {
            get {
                return ResourceManager.GetString("LGButtonWidth_Apply_Cancel_OK", resourceCulture);
            }
        }
        
        public static string LGButtonWidth_Back {
            get {
                return ResourceManager.GetString("LGButtonWidth_Back", resourceCulture);
            }
        }
        
        public static string LGButtonWidth_Login {
            get {
                return ResourceManager.GetString("LGButtonWidth_Login", resourceCulture);
            }
        }
        
        public static string LGButtonWidth_Logoff {
            get {
                return ResourceManager.GetString("LGButtonWidth_Logoff", resourceCulture);
            }
        }
        
        public static string LGButtonWidth_Search {
            get {
                return ResourceManager.GetString("LGButtonWidth_Search", resourceCulture);
            }
        }
        
        public static string LGDefaultSearchResultsPerPage {
            get {
                return ResourceManager.GetString("LGDefaultSearchResultsPerPage", resourceCulture);
            }
        }
        
        public static string LGHorizMargin {
            get {
                return ResourceManager.GetString("LGHorizMargin", resourceCulture);
            }
        }
        
        public static string LGHorizSettingsMargin {
            get {
                return ResourceManager.GetString("LGHorizSettingsMargin", resourceCulture);
            }
        }
        
        public static string LGIconViewMaxResourceNameLength {
            get {
                return ResourceManager.GetString("LGIconViewMaxResourceNameLength", resourceCulture);
            }
        }
        
        public static string LGVertBigGap {
            get {
                return ResourceManager.GetString("LGVertBigGap", resourceCulture);
            }
        }
        
        public static string LGVertSmallGap {
            get {
                return ResourceManager.GetString("LGVertSmallGap", resourceCulture);
            }
        }
        
        public static string LinkColor {
            get {
                return ResourceManager.GetString("LinkColor", resourceCulture);
            }
        }
        
        public static string LinkHoverColor {
            get {
                return ResourceManager.GetString("LinkHoverColor", resourceCulture);
            }
        }
        
        public static string ListViewMaxResourceNameLength {
            get {
                return ResourceManager.GetString("ListViewMaxResourceNameLength", resourceCulture);
            }
        }
        
        public static string LogEventIDText {
            get {
                return ResourceManager.GetString("LogEventIDText", resourceCulture);
            }
        }

        public static string LoginFeedbackWideWidth {
            get {
                return ResourceManager.GetString("LoginFeedbackWideWidth", resourceCulture);
            }
        }

        public static string LoginFeedbackWidth {
            get {
                return ResourceManager.GetString("LoginFeedbackWidth", resourceCulture);
            }
        }

        public static string LoginGlowBoxWideWidth {
            get {
                return ResourceManager.GetString("LoginGlowBoxWideWidth", resourceCulture);
            }
        }

        public static string LoginGlowBoxWidth {
            get {
                return ResourceManager.GetString("LoginGlowBoxWidth", resourceCulture);
            }
        }

        public static string LoginOptionWidth {
            get {
                return ResourceManager.GetString("LoginOptionWidth", resourceCulture);
            }
        }

        public static string LoginSysMessageWideWidth {
            get {
                return ResourceManager.GetString("LoginSysMessageWideWidth", resourceCulture);
            }
        }

        public static string LoginSysMessageWidth {
            get {
                return ResourceManager.GetString("LoginSysMessageWidth", resourceCulture);
            }
        }

        public static string LoginTypeOptionWidth {
            get {
                return ResourceManager.GetString("LoginTypeOptionWidth", resourceCulture);
            }
        }

        public static string LoginTypeWideOptionWidth {
            get {
                return ResourceManager.GetString("LoginTypeWideOptionWidth", resourceCulture);
            }
        }

        public static string LoginWelcomePaneWidth {
            get {
                return ResourceManager.GetString("LoginWelcomePaneWidth", resourceCulture);
            }
        }

        public static string LoginWideOptionWidth {
            get {
                return ResourceManager.GetString("LoginWideOptionWidth", resourceCulture);
            }
        }
        
        public static string LogSiteFilesystemPathText {
            get {
                return ResourceManager.GetString("LogSiteFilesystemPathText", resourceCulture);
            }
        }
        
        public static string LowBandwidth {
            get {
                return ResourceManager.GetString("LowBandwidth", resourceCulture);
            }
        }
        
        public static string MaxMessageSummaryChars {
            get {
                return ResourceManager.GetString("MaxMessageSummaryChars", resourceCulture);
            }
        }
        
        public static string MediumBandwidth {
            get {
                return ResourceManager.GetString("MediumBandwidth", resourceCulture);
            }
        }
        
        public static string MediumHighBandwidth {
            get {
                return ResourceManager.GetString("MediumHighBandwidth", resourceCulture);
            }
        }
        
        public static string MessageSummaryWidth {
            get {
                return ResourceManager.GetString("MessageSummaryWidth", resourceCulture);
            }
        }
        
        public static string MissingParameters {
            get {
                return ResourceManager.GetString("MissingParameters", resourceCulture);
            }
        }
        
        public static string MissingServiceAddress {
            get {
                return ResourceManager.GetString("MissingServiceAddress", resourceCulture);
            }
        }
        
        public static string MultipleSourceChainMessage {
            get {
                return ResourceManager.GetString("MultipleSourceChainMessage", resourceCulture);
            }
        }
        
        public static string MustChangePasswordToLogin {
            get {
                return ResourceManager.GetString("MustChangePasswordToLogin", resourceCulture);
            }
        }
        
        public static string NoACP {
            get {
                return ResourceManager.GetString("NoACP", resourceCulture);
            }
        }
        
        public static string NoAddressCondition {
            get {
                return ResourceManager.GetString("NoAddressCondition", resourceCulture);
            }
        }
        
        public static string NoAddressTranslationMap {
            get {
                return ResourceManager.GetString("NoAddressTranslationMap", resourceCulture);
            }
        }
        
        public static string NoAddressType {
            get {
                return ResourceManager.GetString("NoAddressType", resourceCulture);
            }
        }
        
        public static string NoAGEWebServiceURL {
            get {
                return ResourceManager.GetString("NoAGEWebServiceURL", resourceCulture);
            }
        }
        
        public static string NoClientType {
            get {
                return ResourceManager.GetString("NoClientType", resourceCulture);
            }
        }
        
        public static string NoConfiguration {
            get {
                return ResourceManager.GetString("NoConfiguration", resourceCulture);
            }
        }
        
        public static string NoEnabledClient {
            get {
                return ResourceManager.GetString("NoEnabledClient", resourceCulture);
            }
        }
        
        public static string NoFarmName {
            get {
                return ResourceManager.GetString("NoFarmName", resourceCulture);
            }
        }
        
        public static string NoFarmsConfigured {
            get {
                return ResourceManager.GetString("NoFarmsConfigured", resourceCulture);
            }
        }
        
        public static string NoHighColorIconSize {
            get {
                return ResourceManager.GetString("NoHighColorIconSize", resourceCulture);
            }
        }
        
        public static string NoICAClientCaption {
            get {
                return ResourceManager.GetString("NoICAClientCaption", resourceCulture);
            }
        }
        
        public static string NoIcaFileSigningCertificateThumbprint {
            get {
                return ResourceManager.GetString("NoIcaFileSigningCertificateThumbprint", resourceCulture);
            }
        }
        
        public static string NoJavaApplet {
            get {
                return ResourceManager.GetString("NoJavaApplet", resourceCulture);
            }
        }

        public static string NoJavaPackage {
            get {
                return ResourceManager.GetString("NoJavaPackage", resourceCulture);
            }
        }
        
        public static string NoKeyPassthroughOption {
            get {
                return ResourceManager.GetString("NoKeyPassthroughOption", resourceCulture);
            }
        }
        
        public static string NoLayoutMode {
            get {
                return ResourceManager.GetString("NoLayoutMode", resourceCulture);
            }
        }
        
        public static string NoLayoutType {
            get {
                return ResourceManager.GetString("NoLayoutType", resourceCulture);
            }
        }
        
        public static string NoNDSTreeName {
            get {
                return ResourceManager.GetString("NoNDSTreeName", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string NoOnOff {
            get {
                return ResourceManager.GetString("NoOnOff", resourceCulture);
            }
        }
        
        public static string NoOnOffWithConfigKey {
            get {
                return ResourceManager.GetString("NoOnOffWithConfigKey", resourceCulture);
            }
        }
        
        public static string NoPNACPMethod {
            get {
                return ResourceManager.GetString("NoPNACPMethod", resourceCulture);
            }
        }
        
        public static string NoProxyAddress {
            get {
                return ResourceManager.GetString("NoProxyAddress", resourceCulture);
            }
        }
        
        public static string NoProxyType {
            get {
                return ResourceManager.GetString("NoProxyType", resourceCulture);
            }
        }
        
        public static string NoRadiusSecret {
            get {
                return ResourceManager.GetString("NoRadiusSecret", resourceCulture);
            }
        }
        
        public static string NoRadiusServer {
            get {
                return ResourceManager.GetString("NoRadiusServer", resourceCulture);
            }
        }
        
        public static string NoRadiusServers {
            get {
                return ResourceManager.GetString("NoRadiusServers", resourceCulture);
            }
        }
        
        public static string NoRDPClientOnServer {
            get {
                return ResourceManager.GetString("NoRDPClientOnServer", resourceCulture);
            }
        }
        
        public static string NoRdpRedirectDrives {
            get {
                return ResourceManager.GetString("NoRdpRedirectDrives", resourceCulture);
            }
        }
        
        public static string NoReconnectOption {
            get {
                return ResourceManager.GetString("NoReconnectOption", resourceCulture);
            }
        }

        public static string NoSelfServiceURL {
            get {
                return ResourceManager.GetString("NoSelfServiceURL", resourceCulture);
            }
        }
        
        public static string NoServerAddressMap {
            get {
                return ResourceManager.GetString("NoServerAddressMap", resourceCulture);
            }
        }
        
        public static string NoSGServerAndPort {
            get {
                return ResourceManager.GetString("NoSGServerAndPort", resourceCulture);
            }
        }
        
        public static string NoSSLConnMode {
            get {
                return ResourceManager.GetString("NoSSLConnMode", resourceCulture);
            }
        }
        
        public static string NoSTAURL {
            get {
                return ResourceManager.GetString("NoSTAURL", resourceCulture);
            }
        }
        
        public static string NotLicensed {
            get {
                return ResourceManager.GetString("NotLicensed", resourceCulture);
            }
        }

        public static string NoTransport {
            get {
                return ResourceManager.GetString("NoTransport", resourceCulture);
            }
        }
        
        public static string NoTriState {
            get {
                return ResourceManager.GetString("NoTriState", resourceCulture);
            }
        }
        
        public static string NoUIBranding {
            get {
                return ResourceManager.GetString("NoUIBranding", resourceCulture);
            }
        }
        
        public static string NoUsername {
            get {
                return ResourceManager.GetString("NoUsername", resourceCulture);
            }
        }
        
        public static string NoValues {
            get {
                return ResourceManager.GetString("NoValues", resourceCulture);
            }
        }
        
        public static string NoXmlService {
            get {
                return ResourceManager.GetString("NoXmlService", resourceCulture);
            }
        }
        
        public static string NullRadiusServer {
            get {
                return ResourceManager.GetString("NullRadiusServer", resourceCulture);
            }
        }
        
        public static string NullRadiusServerHostname {
            get {
                return ResourceManager.GetString("NullRadiusServerHostname", resourceCulture);
            }
        }
        
        public static string NullSettings {
            get {
                return ResourceManager.GetString("NullSettings", resourceCulture);
            }
        }
        
        public static string PageWidth {
            get {
                return ResourceManager.GetString("PageWidth", resourceCulture);
            }
        }
        
        public static string PublishedResourcesApplications {
            get {
                return ResourceManager.GetString("PublishedResourcesApplications", resourceCulture);
            }
        }
        
        public static string PublishedResourcesDesktops {
            get {
                return ResourceManager.GetString("PublishedResourcesDesktops", resourceCulture);
            }
        }
        
        public static string Rdp_Embedded {
            get {
                return ResourceManager.GetString("Rdp-Embedded", resourceCulture);
            }
        }
        
        public static string RDPConnectedText {
            get {
                return ResourceManager.GetString("RDPConnectedText", resourceCulture);
            }
        }
        
        public static string RDPConnectingText {
            get {
                return ResourceManager.GetString("RDPConnectingText", resourceCulture);
            }
        }
        
        public static string RDPLaunchError {
            get {
                return ResourceManager.GetString("RDPLaunchError", resourceCulture);
            }
        }
        
        public static string RDPUnsupportedAuthentication {
            get {
                return ResourceManager.GetString("RDPUnsupportedAuthentication", resourceCulture);
            }
        }
        
        public static string RDPUnsupportedConnection {
            get {
                return ResourceManager.GetString("RDPUnsupportedConnection", resourceCulture);
            }
        }
        
        public static string ReconnectLoginAction {
            get {
                return ResourceManager.GetString("ReconnectLoginAction", resourceCulture);
            }
        }
        
        public static string ReconnectTo {
            get {
                return ResourceManager.GetString("ReconnectTo", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Remote {
            get {
                return ResourceManager.GetString("Remote", resourceCulture);
            }
        }
        
        public static string RemoteClientTypeSection {
            get {
                return ResourceManager.GetString("RemoteClientTypeSection", resourceCulture);
            }
        }
        
        public static string RemoteWizardCaptionLink {
            get {
                return ResourceManager.GetString("RemoteWizardCaptionLink", resourceCulture);
            }
        }
        
        public static string ResourceError {
            get {
                return ResourceManager.GetString("ResourceError", resourceCulture);
            }
        }

        public static string RestartWait {
            get {
                return ResourceManager.GetString("RestartWait", resourceCulture);
            }
        }

        public static string SaveLaunchFileToDisk {
            get {
                return ResourceManager.GetString("SaveLaunchFileToDisk", resourceCulture);
            }
        }
        
        public static string SelectConnectionSpeed {
            get {
                return ResourceManager.GetString("SelectConnectionSpeed", resourceCulture);
            }
        }
        
        public static string SelectSessionsToReconnect {
            get {
                return ResourceManager.GetString("SelectSessionsToReconnect", resourceCulture);
            }
        }
        
        public static string SessionDisconnected {
            get {
                return ResourceManager.GetString("SessionDisconnected", resourceCulture);
            }
        }
        
        public static string SessionQuestionDisconnect {
            get {
                return ResourceManager.GetString("SessionQuestionDisconnect", resourceCulture);
            }
        }
        
        public static string SessionTokenError {
            get {
                return ResourceManager.GetString("SessionTokenError", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SettingsGap {
            get {
                return ResourceManager.GetString("SettingsGap", resourceCulture);
            }
        }
        
        public static string SettingsLabelWidth {
            get {
                return ResourceManager.GetString("SettingsLabelWidth", resourceCulture);
            }
        }
        
        public static string SettingsLeftColumnWidth {
            get {
                return ResourceManager.GetString("SettingsLeftColumnWidth", resourceCulture);
            }
        }
        
        public static string SettingsMiddleColumnWidth {
            get {
                return ResourceManager.GetString("SettingsMiddleColumnWidth", resourceCulture);
            }
        }
        
        public static string SettingsOptionSWidth {
            get {
                return ResourceManager.GetString("SettingsOptionSWidth", resourceCulture);
            }
        }
        
        public static string SettingsOptionWidth {
            get {
                return ResourceManager.GetString("SettingsOptionWidth", resourceCulture);
            }
        }
        
        public static string SettingsRightColumnWidth {
            get {
                return ResourceManager.GetString("SettingsRightColumnWidth", resourceCulture);
            }
        }
        
        public static string SettingsSGap {
            get {
                return ResourceManager.GetString("SettingsSGap", resourceCulture);
            }
        }
        
        public static string SettingsSubMenuWidth {
            get {
                return ResourceManager.GetString("SettingsSubMenuWidth", resourceCulture);
            }
        }

        public static string SingleJava {
            get {
                return ResourceManager.GetString("SingleJava", resourceCulture);
            }
        }
        
        public static string SingleNone {
            get {
                return ResourceManager.GetString("SingleNone", resourceCulture);
            }
        }
        
        public static string SingleUpgrade {
            get {
                return ResourceManager.GetString("SingleUpgrade", resourceCulture);
            }
        }
        
        public static string SingleWizardCaptionLink {
            get {
                return ResourceManager.GetString("SingleWizardCaptionLink", resourceCulture);
            }
        }
        
        public static string Streaming {
            get {
                return ResourceManager.GetString("Streaming", resourceCulture);
            }
        }
        
        public static string StreamingWizardCaptionLink {
            get {
                return ResourceManager.GetString("StreamingWizardCaptionLink", resourceCulture);
            }
        }
        
        public static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }
        
        public static string TextDirection {
            get {
                return ResourceManager.GetString("TextDirection", resourceCulture);
            }
        }
        
        public static string TipAddToTrustedSites {
            get {
                return ResourceManager.GetString("TipAddToTrustedSites", resourceCulture);
            }
        }
        
        public static string TipAdvancedWizardStart {
            get {
                return ResourceManager.GetString("TipAdvancedWizardStart", resourceCulture);
            }
        }
        
        public static string TipAutoWizardStart {
            get {
                return ResourceManager.GetString("TipAutoWizardStart", resourceCulture);
            }
        }
        
        public static string TipChangePasswordButton {
            get {
                return ResourceManager.GetString("TipChangePasswordButton", resourceCulture);
            }
        }
        
        public static string TipRefreshButton {
            get {
                return ResourceManager.GetString("TipRefreshButton", resourceCulture);
            }
        }
        
        public static string TooManyFarmGroups {
            get {
                return ResourceManager.GetString("TooManyFarmGroups", resourceCulture);
            }
        }
        
        public static string TwoTicketsMisconfigured {
            get {
                return ResourceManager.GetString("TwoTicketsMisconfigured", resourceCulture);
            }
        }
        
        public static string UniqueLogEventIDText {
            get {
                return ResourceManager.GetString("UniqueLogEventIDText", resourceCulture);
            }
        }
        
        public static string UnknownAudioQualitySetting {
            get {
                return ResourceManager.GetString("UnknownAudioQualitySetting", resourceCulture);
            }
        }
        
        public static string UnknownAuthPoint {
            get {
                return ResourceManager.GetString("UnknownAuthPoint", resourceCulture);
            }
        }
        
        public static string UnknownBandwidthProfile {
            get {
                return ResourceManager.GetString("UnknownBandwidthProfile", resourceCulture);
            }
        }
        
        public static string UnknownColorDepthSetting {
            get {
                return ResourceManager.GetString("UnknownColorDepthSetting", resourceCulture);
            }
        }
        
        public static string UnknownRadiusServerObject {
            get {
                return ResourceManager.GetString("UnknownRadiusServerObject", resourceCulture);
            }
        }
        
        public static string UnknownString {
            get {
                return ResourceManager.GetString("UnknownString", resourceCulture);
            }
        }
        
        public static string UnknownWindowSize {
            get {
                return ResourceManager.GetString("UnknownWindowSize", resourceCulture);
            }
        }
        
        public static string UnrecognizedAdditionalExplicitAuthMethod {
            get {
                return ResourceManager.GetString("UnrecognizedAdditionalExplicitAuthMethod", resourceCulture);
            }
        }
        
        public static string UnrecognizedAuthMethod {
            get {
                return ResourceManager.GetString("UnrecognizedAuthMethod", resourceCulture);
            }
        }
        
        public static string UnrecognizedConnRoute {
            get {
                return ResourceManager.GetString("UnrecognizedConnRoute", resourceCulture);
            }
        }
        
        public static string UnrecognizedLoginType {
            get {
                return ResourceManager.GetString("UnrecognizedLoginType", resourceCulture);
            }
        }
        
        public static string Wizard {
            get {
                return ResourceManager.GetString("Wizard", resourceCulture);
            }
        }
        
        public static string WizardError {
            get {
                return ResourceManager.GetString("WizardError", resourceCulture);
            }
        }
        
        public static string WizardNoClientError {
            get {
                return ResourceManager.GetString("WizardNoClientError", resourceCulture);
            }
        }
    }
}
