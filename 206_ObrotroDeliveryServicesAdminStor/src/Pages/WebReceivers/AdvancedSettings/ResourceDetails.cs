namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AdvancedSettings
{
    /// <summary>
    /// How much detail is shown for each resource on the site.
    /// </summary>
    public enum ResourceDetails
    {
        /// <summary>
        /// Show the default set of icons, description and actions for resources.
        /// </summary>
        Default,

        /// <summary>
        /// Show the default set of icons, description and actions for resources as well as the labels, categories and modified time.
        /// </summary>
        Full
    }
}
