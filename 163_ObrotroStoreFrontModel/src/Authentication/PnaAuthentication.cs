namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The pna authentication password change settings.
    /// </summary>
    public class PnaAuthentication : IConfigObject
    {
        /// <summary>
        /// Gets or sets whether pna protocol is enabled
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether password change is enabled
        /// </summary>
        public bool ChangePasswordEnabled { get; set; }

        /// <summary>
        /// Gets or sets the change password url.
        /// </summary>
        public string ChangePasswordUrl { get; set; }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public PnaAuthentication Clone()
        {
            // All three members are bools or strings, so this member-wise copy is already
            // independent of the original. Keep it in step when members are added.
            return new PnaAuthentication { ChangePasswordEnabled = ChangePasswordEnabled, IsEnabled = IsEnabled, ChangePasswordUrl = ChangePasswordUrl };
        }
    }
}
