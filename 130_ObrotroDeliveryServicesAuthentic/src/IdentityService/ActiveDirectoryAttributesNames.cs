/*
 * Holds Active Directory attribute names as string constants, such as displayName, mail,
 * objectGUID and userAccountControl.
 */
namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public static class ActiveDirectoryAttributesNames
    {
        #region Constants

        public const string DisplayName = "displayName";
        public const string UserPrincipalName = "userPrincipalName";
        public const string Mobile = "mobile";
        public const string Email = "mail";
        public const string ObjectGuid = "objectGUID";
        /// <summary>
        /// The '@'-prefixed names differ from the plain names, so a lookup keyed on one will not
        /// match the other.
        /// </summary>
        public const string EmailExtendedProperty = "@mail";
        public const string UserAccountControl = "userAccountControl";
        public const string AccountExpires = "accountExpires";
        public const string AccountExpiresExtendedProperty = "@accountExpires";

        #endregion
    }
}
