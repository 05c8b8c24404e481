namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Resource attribute names common to Receiver 4.0/3.0/2.0 and AppCenter/Web.
    /// </summary>
    public static class ResourceAttributeNames
    {
        /// <summary>
        /// Desktop version in MPS service
        /// </summary>
        public const string AccessClientExtended = "Obrotro.MPS.AccessClientExtended";

        /// <summary>
        /// Icon hash for retrieving an icon
        /// </summary>
        public const string ImageThumbprint = "Obrotro.FullIconHash.Hmac";

        /// <summary>
        /// Description of a resource
        /// </summary>
        public const string OriginalDescription = "Obrotro.OriginalDesc";

        /// <summary>
        /// Key words
        /// </summary>
        public const string Keywords = "Obrotro.Keywords";

        // Ads hostnames in this Attribute are comma (",") delimited.
        public const string DesktopHostname = "Obrotro.MPS.DesktopHostName";

        /// <summary>
        /// Desktop assignment type, used when writing desktops xml
        /// </summary>
        public const string DesktopAssignmentType = "Obrotro.MPS.DesktopAssignmentType";
    }
}
