namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model
{
    public class ChangePasswordRequest : UsernamePasswordRequest
    {
        public string NewPassword { get; private set; }

        /// <summary>
        /// newPassword may be empty but not null.
        /// </summary>
        public ChangePasswordRequest(string username, string oldPassword, string newPassword, bool searchGC) : base(username, oldPassword , searchGC)
        {
            ThrowOnNullParam("newPassword", newPassword);
            NewPassword = newPassword;
        }

        /// <summary>
        /// Helper Method so the data in this object can be passed on as a username and (new) password request.
        /// </summary>
        /// <returns></returns>
        public UsernamePasswordRequest ToUsernamePasswordRequestWithNewPassword()
        {
            // The result carries the new password in its Password property, keeping the username
            // and SearchGC value.
            return new UsernamePasswordRequest(Username, NewPassword, SearchGC);
        }
    }
}
