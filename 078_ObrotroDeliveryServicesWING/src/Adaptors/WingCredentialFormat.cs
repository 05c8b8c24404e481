namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Types of credential formats supported
    /// </summary>
    public enum WingCredentialFormat
    {
        /// <summary>
        /// Allow any format
        /// </summary>
        All,

        /// <summary>
        /// Allow UPN format only
        /// </summary>
        UPN,

        /// <summary>
        /// Allow Domain Username format only
        /// </summary>
        DomainUsername
    }
}
