namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CustomizeSite
{
    /// <summary>
    /// Which site logo is being customised.
    /// </summary>
    public enum LogoType
    {
        /// <summary>
        /// Logon page logo
        /// </summary>
        Logon,

        /// <summary>
        /// Header logo
        /// </summary>
        Header
    }
}
