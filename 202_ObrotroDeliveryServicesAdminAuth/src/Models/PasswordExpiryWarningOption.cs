namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    /// <summary>
    /// Enum for password expiry warning option
    /// </summary>
    public enum PasswordExpiryWarningOption
    {
        /// <summary>
        /// Windows policy to be used for deciding whether to notify user of expiring password
        /// </summary>
        Windows,

        /// <summary>
        /// User defined value to be used for determining when to notify user of expiring password
        /// </summary>
        Custom,

        /// <summary>
        /// Never notify user of expiring password
        /// </summary>
        Never
    }
}
