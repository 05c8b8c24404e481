namespace Obrotro.CloudServices.Identity.Api
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Request to change password.
    /// </summary>
    public class ResetPasswordRequest
    {
        /// <summary>
        /// Gets or sets the old password.
        /// </summary>
        public string OldPassword { get; set; }

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        [Required]
        public string NewPassword { get; set; }

        /// <summary>
        /// Gets or sets the admin. Should be set only if reset password functionality is used.
        /// </summary>
        public string Admin { get; set; }

        /// <summary>
        /// Gets or sets the zone key. Should be set only if reset password functionality is used.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets a sample request
        /// </summary>
        internal static ResetPasswordRequest Sample
        {
            get
            {
                // Only NewPassword carries [Required], so model validation never checks
                // OldPassword, Admin or Key. The sample sets every field so the documentation
                // shows both the change and the reset forms.
                return new ResetPasswordRequest()
                {
                    OldPassword = "5C40D28C3727AA12059FAA7473B63F",
                    NewPassword = "E7D2C594380F7C650963A538F1F421",
                    Admin = "john.doe",
                    Key = "440BB3D45B4B12C1C8FAC382542536"
                };
            }
        }
    }
}
