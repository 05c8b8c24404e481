namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// How an app group selects resources: by keyword, by folder category or by application name.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// This resource type represents any resource (ca resource, receiver for web resource, saas).
        /// </summary>
        Keyword,

        /// <summary>
        /// This resource type represents a collection of sub-resources that are organized by category.
        /// Here, these categories are StoreFront virtual folders, and are not to be confused with
        /// Aggregation Group categories on published XenApp apps.
        /// </summary>
        Category,

        /// <summary>
        /// This resource type represents a collection of resources that match a specified published XenApp application name/description.
        /// This includes name, description, and wildcard searches.
        /// </summary>
        AppName
    }
}
