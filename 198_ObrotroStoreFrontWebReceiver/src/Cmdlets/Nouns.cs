namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// The prefix and nouns of the WebReceiver setting cmdlets (Set-STFWebReceiver..., Get-STFWebReceiverAuthenticationMethods).
    /// </summary>
    public static class Nouns
    {
        public const string SdkPrefix = "STF";
        public const string WebReceiverApplicationShortcuts = "WebReceiverApplicationShortcuts";
        public const string WebReceiverAuthenticationMethods = "WebReceiverAuthenticationMethods";
        public const string WebReceiverCommunication = "WebReceiverCommunication";
        public const string WebReceiverDiscoveryService = "WebReceiverDiscoveryService";
        public const string WebReceiverResourcesService = "WebReceiverResourcesService";
        public const string WebReceiverStrictTransportSecurity = "WebReceiverStrictTransportSecurity";
    }
}
