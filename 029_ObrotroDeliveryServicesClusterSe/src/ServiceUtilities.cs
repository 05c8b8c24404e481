namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.ClusterService.Contract.Exceptions;

    /// <summary>
    /// Checks the version that the cluster client proxies (125) send in a header with every message.
    /// </summary>
    public static class ServiceUtilities
    {
        public const string VersionHeaderName = "DeliveryServicesVersion";

        public const string VersionHeaderNamespace = "http://localhost/Obrotro/DeliveryServices/ClusterService";

        /// <exception cref="RemoteHostVersionIncompatible">The caller sent no version, or another one.</exception>
        public static void VerifyVersionCompatibility(Version localVersion, MessageHeaders headers)
        {
            var index = headers.FindHeader(VersionHeaderName, VersionHeaderNamespace);
            var remoteVersion = index < 0 ? null : headers.GetHeader<string>(index);
            if (remoteVersion == null || !new Version(remoteVersion).Equals(localVersion))
            {
                Logger.TraceError("[ServiceUtilities::VerifyVersionCompatibility] Remote version {0}, local version {1}", remoteVersion, localVersion);
                throw new RemoteHostVersionIncompatible(string.Format(Properties.Resources.RemoteVersionIncompatible_Error, remoteVersion, localVersion));
            }
        }
    }
}
