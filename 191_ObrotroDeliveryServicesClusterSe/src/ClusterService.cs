/*
 * Holds the noun strings that the cluster service cmdlets combine with a verb, such as Add, to
 * build their error identifiers.
 */
namespace Obrotro.DeliveryServices.ClusterService.Installer
{
    /// <summary>
    /// The Cluster Service Core noun
    /// </summary>
    public static class ClusterService
    {
        public const string ClusterServiceNoun = @"DSClusterService";
        public const string ClusterServiceStateNoun = @"DSClusterServiceState";
        public const string ClusterServicePasscodeNoun = @"DSClusterServiceLocalPasscode";
        public const string ClusterServiceJoinNoun = @"DSClusterJoin";
    }
}
