using System;

namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    // Disable warning for missing code documentation. We will not be exposing APIs for general consumtion so we leave this out.
#pragma warning disable 1591
    public static class DazzleResourcesConstants
    {
        /// <summary>
        /// Same value as Constants.DazzleFeatureClassId; the two must be kept equal or the feature
        /// class will not match.
        /// </summary>
        public static readonly Guid DAZZLE_RESOURCES_CLASS_ID = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");
        
        /// <summary>
        /// Noun strings used to name this feature's resources and database; changing them breaks
        /// lookups of installs already made.
        /// </summary>
        public const string DAZZLE_RESOURCES_NOUN = "DSDazzleResources";
        public const string DAZZLE_DATABASE_NOUN = "DSDazzleDatabase";
        public const string SUBSCRIPTIONS_DATA = "SubscriptionsData";
    }
#pragma warning restore 1591
}
