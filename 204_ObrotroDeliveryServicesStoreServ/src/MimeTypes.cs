namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    /// <summary>
    /// Class for available enumtypes
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Mime type for Discovery Document
        /// </summary>
        public static readonly string DiscoveryDocument = "application/vnd.obrotro.discovery+xml";    
        /// <summary>
        /// Mime type for Provisioning File
        /// </summary>
        public static readonly string ProvisioningFile = "application/vnd.obrotro.receiver.configure";
    }
}
