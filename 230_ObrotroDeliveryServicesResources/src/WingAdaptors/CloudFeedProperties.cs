namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// Names of the cloud feed properties
    /// </summary>
    public static class CloudFeedProperties
    {
        /// <summary>
        /// Exact property names as they appear in the feed; case matters in the match.
        /// </summary>
        public const string VirtualSiteId = "virtualSiteId";
        public const string RestrictPops = "restrictPoPs";
    }
}
