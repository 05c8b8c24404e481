namespace Obrotro.DeliveryServices.Security.Authentication
{
    /// <summary>
    /// Password expiry details of a log on: the warning to show, if any, and whether the user may
    /// change the password.
    /// </summary>
    public class UserPasswordInfo
    {
        public PasswordExpiryWarning PasswordExpiryWarning { get; set; }

        public bool CanChangePassword { get; set; }
    }
}
