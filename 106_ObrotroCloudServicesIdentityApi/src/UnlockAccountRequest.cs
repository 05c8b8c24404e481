namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Request to unlock the account.
    /// </summary>
    public sealed class UnlockAccountRequest
    {
        /// <summary>
        /// Gets or sets the admin.
        /// </summary>
        public string Admin { get; set; }

        /// <summary>
        /// Gets or sets the zone key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets a sample request
        /// </summary>
        internal static UnlockAccountRequest Sample
        {
            get
            {
                // Neither field has a validation attribute, so an empty body passes model
                // validation. The sample reuses the reset sample's Admin and Key.
                return new UnlockAccountRequest()
                {
                    Admin = "john.doe",
                    Key = "440BB3D45B4B12C1C8FAC382542536"
                };
            }
        }
    }
}
