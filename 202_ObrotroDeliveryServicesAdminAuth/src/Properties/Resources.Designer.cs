// Strongly typed access to Resources.resx (written for the strings the actions, dialogs and business layer read).
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ActionHandler_No_ExplicitBL => ResourceManager.GetString("ActionHandler_No_ExplicitBL", Culture);
        internal static string AddDomainCommand_Execute_Add_Domain => ResourceManager.GetString("AddDomainCommand_Execute_Add_Domain", Culture);
        internal static string AddDomainForm_Domain_Name => ResourceManager.GetString("AddDomainForm_Domain_Name", Culture);
        internal static string DomainForm_ValidateInternal_Enter_a_valid_domain => ResourceManager.GetString("DomainForm_ValidateInternal_Enter_a_valid_domain", Culture);
        internal static string DomainForm_ValidateInternal_The_domain_you_have_specified_is_already_in_the_servers_list => ResourceManager.GetString("DomainForm_ValidateInternal_The_domain_you_have_specified_is_already_in_the_servers_list", Culture);
        internal static string DomainsForm_AnyDomainChoice_Label => ResourceManager.GetString("DomainsForm_AnyDomainChoice_Label", Culture);
        internal static string DomainsForm_Enter_A_Valid_Domain => ResourceManager.GetString("DomainsForm_Enter_A_Valid_Domain", Culture);
        internal static string DomainsForm_SpecificDomainChoice_Label => ResourceManager.GetString("DomainsForm_SpecificDomainChoice_Label", Culture);
        internal static string EditDomainCommand_Execute_Edit_Domain => ResourceManager.GetString("EditDomainCommand_Execute_Edit_Domain", Culture);
        internal static string EditDomainForm_Domain_Name => ResourceManager.GetString("EditDomainForm_Domain_Name", Culture);
        internal static string ExplicitCommonBL_Constructed => ResourceManager.GetString("ExplicitCommonBL_Constructed", Culture);
        internal static string ExplicitCommonBL_Get_Data_Model => ResourceManager.GetString("ExplicitCommonBL_Get_Data_Model", Culture);
        internal static string ExplicitCommonBL_Update_Domains => ResourceManager.GetString("ExplicitCommonBL_Update_Domains", Culture);
        internal static string ExplicitCommonBL_Update_Password_Options => ResourceManager.GetString("ExplicitCommonBL_Update_Password_Options", Culture);
        internal static string Failed_to_start_the_Credential_Wallet => ResourceManager.GetString("Failed_to_start_the_Credential_Wallet", Culture);
        internal static string Failed_to_start_the_Credential_Wallet_within_the_timeout_Format => ResourceManager.GetString("Failed_to_start_the_Credential_Wallet_within_the_timeout_Format", Culture);
        internal static string ManageDomains_ConfigTrustedDomains_ActionName => ResourceManager.GetString("ManageDomains_ConfigTrustedDomains_ActionName", Culture);
        internal static string Manage_Domains => ResourceManager.GetString("Manage_Domains", Culture);
        internal static string Manage_Password_Options => ResourceManager.GetString("Manage_Password_Options", Culture);
        internal static string PasswordOptionsFormControl_AllowUsersToChangePasswords_AtAnyTime => ResourceManager.GetString("PasswordOptionsFormControl_AllowUsersToChangePasswords_AtAnyTime", Culture);
        internal static string PasswordOptionsFormControl_AllowUsersToChangePasswords_WhenExpired => ResourceManager.GetString("PasswordOptionsFormControl_AllowUsersToChangePasswords_WhenExpired", Culture);
        internal static string PasswordOptionsFormControl_RemindBeforeExpiry_Custom => ResourceManager.GetString("PasswordOptionsFormControl_RemindBeforeExpiry_Custom", Culture);
        internal static string PasswordOptionsFormControl_RemindBeforeExpiry_Never => ResourceManager.GetString("PasswordOptionsFormControl_RemindBeforeExpiry_Never", Culture);
        internal static string PasswordOptionsFormControl_RemindBeforeExpiry_RemindUsers_ValidationError => ResourceManager.GetString("PasswordOptionsFormControl_RemindBeforeExpiry_RemindUsers_ValidationError", Culture);
        internal static string PasswordOptionsFormControl_RemindBeforeExpiry_Windows => ResourceManager.GetString("PasswordOptionsFormControl_RemindBeforeExpiry_Windows", Culture);
        internal static string PasswordOptions_ManagePWOptions_ActionName => ResourceManager.GetString("PasswordOptions_ManagePWOptions_ActionName", Culture);
        internal static string Start_Credential_Wallet_Service => ResourceManager.GetString("Start_Credential_Wallet_Service", Culture);
    }
}
