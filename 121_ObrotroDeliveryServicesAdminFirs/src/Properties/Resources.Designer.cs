namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string BaseURL_Prompt_Error
        {
            get { return ResourceManager.GetString("BaseURL_Prompt_Error", resourceCulture); }
        }

        public static string BaseUrlSelectionControl_IISite
        {
            get { return ResourceManager.GetString("BaseUrlSelectionControl_IISite", resourceCulture); }
        }

        public static string CreatingDeploymentPleaseWait_Text
        {
            get { return ResourceManager.GetString("CreatingDeploymentPleaseWait_Text", resourceCulture); }
        }

        public static string Deployment_Error_LogText
        {
            get { return ResourceManager.GetString("Deployment_Error_LogText", resourceCulture); }
        }

        public static string Deployment_Error_Message
        {
            get { return ResourceManager.GetString("Deployment_Error_Message", resourceCulture); }
        }

        public static string Deployment_Error_Title
        {
            get { return ResourceManager.GetString("Deployment_Error_Title", resourceCulture); }
        }

        public static string ErrorMonitoringJoin_Error_FormatText
        {
            get { return ResourceManager.GetString("ErrorMonitoringJoin_Error_FormatText", resourceCulture); }
        }

        public static string ErrorMonitoringJoin_Error_Text
        {
            get { return ResourceManager.GetString("ErrorMonitoringJoin_Error_Text", resourceCulture); }
        }

        public static string ExceptionStoppingJoinService_LogMessage
        {
            get { return ResourceManager.GetString("ExceptionStoppingJoinService_LogMessage", resourceCulture); }
        }

        public static string FirstTimeConfigurationNodeDisplayName
        {
            get { return ResourceManager.GetString("FirstTimeConfigurationNodeDisplayName", resourceCulture); }
        }

        public static string Hostname_Invalid_Entry_Prompt
        {
            get { return ResourceManager.GetString("Hostname_Invalid_Entry_Prompt", resourceCulture); }
        }

        public static string JoinCluster_ErrorDialog_HeaderText
        {
            get { return ResourceManager.GetString("JoinCluster_ErrorDialog_HeaderText", resourceCulture); }
        }

        public static string JoinCompletedMsg
        {
            get { return ResourceManager.GetString("JoinCompletedMsg", resourceCulture); }
        }

        public static string JoinExistingCluster_Dialog_DescriptionText
        {
            get { return ResourceManager.GetString("JoinExistingCluster_Dialog_DescriptionText", resourceCulture); }
        }

        public static string JoinExistingCluster_Dialog_OkBtntext
        {
            get { return ResourceManager.GetString("JoinExistingCluster_Dialog_OkBtntext", resourceCulture); }
        }

        public static string JoinExistingCluster_Dialog_PasscodePrompt
        {
            get { return ResourceManager.GetString("JoinExistingCluster_Dialog_PasscodePrompt", resourceCulture); }
        }

        public static string JoinExistingCluster_Dialog_ServerPrompt
        {
            get { return ResourceManager.GetString("JoinExistingCluster_Dialog_ServerPrompt", resourceCulture); }
        }

        public static string JoinExistingCluster_Dialog_TitleText
        {
            get { return ResourceManager.GetString("JoinExistingCluster_Dialog_TitleText", resourceCulture); }
        }

        public static string JoinExistingClusterDialog_CompletedMessage
        {
            get { return ResourceManager.GetString("JoinExistingClusterDialog_CompletedMessage", resourceCulture); }
        }

        public static string JoinExistingClusterDialog_CompletedTitle
        {
            get { return ResourceManager.GetString("JoinExistingClusterDialog_CompletedTitle", resourceCulture); }
        }

        public static string JoinExistingClusterDialog_ConfigDownloadFailed
        {
            get { return ResourceManager.GetString("JoinExistingClusterDialog_ConfigDownloadFailed", resourceCulture); }
        }

        public static string JoinExistingClusterDialog_JoiningServerGroup
        {
            get { return ResourceManager.GetString("JoinExistingClusterDialog_JoiningServerGroup", resourceCulture); }
        }

        public static string JoinExistingClusterDialog_StatusMessage_DownloadingConfiguration
        {
            get { return ResourceManager.GetString("JoinExistingClusterDialog_StatusMessage_DownloadingConfiguration", resourceCulture); }
        }

        public static string JoinExistingClusterDialog_StatusMessage_Preparing
        {
            get { return ResourceManager.GetString("JoinExistingClusterDialog_StatusMessage_Preparing", resourceCulture); }
        }

        public static string NewCluster_ErrorDialog_HeaderText
        {
            get { return ResourceManager.GetString("NewCluster_ErrorDialog_HeaderText", resourceCulture); }
        }

        public static string NewClusterDialog_TitleText
        {
            get { return ResourceManager.GetString("NewClusterDialog_TitleText", resourceCulture); }
        }

        public static string NewClusterSetUpServerEntryDialog_Header_Description
        {
            get { return ResourceManager.GetString("NewClusterSetUpServerEntryDialog_Header_Description", resourceCulture); }
        }

        public static string NewClusterSetUpServerEntryDialog_Header_Text
        {
            get { return ResourceManager.GetString("NewClusterSetUpServerEntryDialog_Header_Text", resourceCulture); }
        }

        public static string NewClusterSetUpServerEntryDialog_Server_Address_Prompt
        {
            get { return ResourceManager.GetString("NewClusterSetUpServerEntryDialog_Server_Address_Prompt", resourceCulture); }
        }

        public static string NonDomainNewClusterSetUpServerEntryDialog_Header_Description
        {
            get { return ResourceManager.GetString("NonDomainNewClusterSetUpServerEntryDialog_Header_Description", resourceCulture); }
        }

        public static string NonDomainWelcomeScreen_Subheading
        {
            get { return ResourceManager.GetString("NonDomainWelcomeScreen_Subheading", resourceCulture); }
        }

        public static string Passcode_Invalid_Entry_Prompt
        {
            get { return ResourceManager.GetString("Passcode_Invalid_Entry_Prompt", resourceCulture); }
        }

        public static string ServerLocationPrompt_OkBtnText
        {
            get { return ResourceManager.GetString("ServerLocationPrompt_OkBtnText", resourceCulture); }
        }

        public static string SSLSecurity_Tooltip
        {
            get { return ResourceManager.GetString("SSLSecurity_Tooltip", resourceCulture); }
        }

        public static string SummaryDialogHeaderText_Joiner
        {
            get { return ResourceManager.GetString("SummaryDialogHeaderText_Joiner", resourceCulture); }
        }

        public static string UnableToStartClusterJoin_Error_Text
        {
            get { return ResourceManager.GetString("UnableToStartClusterJoin_Error_Text", resourceCulture); }
        }

        public static string UnableToStartJoinService_Error_Text
        {
            get { return ResourceManager.GetString("UnableToStartJoinService_Error_Text", resourceCulture); }
        }

        public static string WelcomeScreen_Cluster_Create_Cluster
        {
            get { return ResourceManager.GetString("WelcomeScreen_Cluster_Create_Cluster", resourceCulture); }
        }

        public static string WelcomeScreen_Cluster_Create_Cluster_Message
        {
            get { return ResourceManager.GetString("WelcomeScreen_Cluster_Create_Cluster_Message", resourceCulture); }
        }

        public static string WelcomeScreen_Cluster_Join_Cluster
        {
            get { return ResourceManager.GetString("WelcomeScreen_Cluster_Join_Cluster", resourceCulture); }
        }

        public static string WelcomeScreen_Cluster_Join_Cluster_Message
        {
            get { return ResourceManager.GetString("WelcomeScreen_Cluster_Join_Cluster_Message", resourceCulture); }
        }

        public static string WelcomeScreen_Header
        {
            get { return ResourceManager.GetString("WelcomeScreen_Header", resourceCulture); }
        }

        public static string WelcomeScreen_Header_Description
        {
            get { return ResourceManager.GetString("WelcomeScreen_Header_Description", resourceCulture); }
        }

        public static string WelcomeScreen_Heading
        {
            get { return ResourceManager.GetString("WelcomeScreen_Heading", resourceCulture); }
        }

        public static string WelcomeScreen_Heading_JoinedCluster_Message
        {
            get { return ResourceManager.GetString("WelcomeScreen_Heading_JoinedCluster_Message", resourceCulture); }
        }

        public static string WelcomeScreen_Message_PartOfAnExistingDeployment
        {
            get { return ResourceManager.GetString("WelcomeScreen_Message_PartOfAnExistingDeployment", resourceCulture); }
        }

        public static string WelcomeScreen_Subheading
        {
            get { return ResourceManager.GetString("WelcomeScreen_Subheading", resourceCulture); }
        }

        public static string WizardPageAuthMethods_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageAuthMethods_DisplayName", resourceCulture); }
        }

        public static string WizardPageDeliveryControllers_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageDeliveryControllers_DisplayName", resourceCulture); }
        }

        public static string WizardPageGettingStarted_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageGettingStarted_DisplayName", resourceCulture); }
        }

        public static string WizardPageNewDeployment_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageNewDeployment_DisplayName", resourceCulture); }
        }

        public static string WizardPageRemoteAccess_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageRemoteAccess_DisplayName", resourceCulture); }
        }

        public static string WizardPageStoreName_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageStoreName_DisplayName", resourceCulture); }
        }

        public static string WizardPageSummary_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageSummary_DisplayName", resourceCulture); }
        }

        public static string WizardPageXenAppServicesUrl_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageXenAppServicesUrl_DisplayName", resourceCulture); }
        }

        public static string WizardPageXmlService_DisplayName
        {
            get { return ResourceManager.GetString("WizardPageXmlService_DisplayName", resourceCulture); }
        }
    }
}
