namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    /// <summary>
    /// Enum to specify allow user to change password option
    /// </summary>
    public enum PasswordChangeOption
    {
        /// <summary>
        /// User can always change password
        /// </summary>
        Always = 0,

        /// <summary>
        /// User can change password only when it is expired
        /// </summary>
        ExpiredOnly = 1,

        /// <summary>
        /// User should never change password
        /// </summary>
        Never = 2
    }
}
