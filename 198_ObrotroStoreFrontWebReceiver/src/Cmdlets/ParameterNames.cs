namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Names of the setting cmdlets' parameters, as looked up among the bound parameters.
    /// </summary>
    internal static class ParameterNames
    {
        public const string Attempts = "Attempts";
        public const string Enabled = "Enabled";
        public const string GatewayUrls = "GatewayUrls";
        public const string IcaFileCacheExpiry = "IcaFileCacheExpiry";
        public const string IconSize = "IconSize";
        public const string Loopback = "Loopback";
        public const string LoopbackPortUsingHttp = "LoopbackPortUsingHttp";
        public const string PersistentIconCacheEnabled = "PersistentIconCacheEnabled";
        public const string PolicyDuration = "PolicyDuration";
        public const string PromptForUntrustedShortcuts = "PromptForUntrustedShortcuts";
        public const string ProxyEnabled = "ProxyEnabled";
        public const string ProxyPort = "ProxyPort";
        public const string ProxyProcessName = "ProxyProcessName";
        public const string RunDiscoveryAtStart = "RunDiscoveryAtStart";
        public const string ShowDesktopViewer = "ShowDesktopViewer";
        public const string Timeout = "Timeout";
        public const string TokenLifeTime = "TokenLifeTime";
        public const string TrustedUrls = "TrustedUrls";
    }
}
