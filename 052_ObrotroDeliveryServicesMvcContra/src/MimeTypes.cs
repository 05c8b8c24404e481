namespace Obrotro.DeliveryServices.Mvc.Contract
{
    /// <summary>
    /// Contains MIME types for Delivery Services Controllers.
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Mime Type to request and return Endpoints
        /// </summary>
        public const string EndPointsContentType = "application/vnd.obrotro.endpoints+xml";
    }
}
