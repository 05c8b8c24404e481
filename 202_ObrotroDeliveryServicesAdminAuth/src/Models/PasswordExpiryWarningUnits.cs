namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    /// <summary>
    /// Enum for Password Expiry Warning Units
    /// </summary>
    public enum PasswordExpiryWarningUnits
    {
        /// <summary>
        /// Days
        /// </summary>
        Days = 0,

        /// <summary>
        /// Weeks
        /// </summary>
        Weeks = 1
    }
}
