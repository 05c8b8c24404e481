namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Provides strongly typed constants for working with route data token values.
    /// </summary>
    public static class DataTokenConstants
    {
        /// <summary>
        /// Key under which the resources manager is stored in route data tokens; internal, so only
        /// this assembly reads it.
        /// </summary>
        internal const string RESOURCES_MANAGER_KEY = "ResourcesManager";
        internal const string RESOURCES_MANAGER_ENTRY_NAME_KEY = "ResourcesManagerEntryName";
    }
}
