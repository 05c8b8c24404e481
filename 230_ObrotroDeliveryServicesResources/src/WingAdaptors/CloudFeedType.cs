namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// Strings that represent the cloud feed being used
    /// </summary>
    public static class CloudFeedType
    {
        /// <summary>
        /// Exact feed type strings; the misspelt member name is part of the public API.
        /// </summary>
        public const string DeliverySerices = "DeliveryServices";
        public const string NFUSE = "NFuse";
    }
}
