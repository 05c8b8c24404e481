namespace Obrotro.DeliveryServices.ConfigurationApi.Data
{
    /// <summary>
    /// Shared values for the version and status fields of DeploymentResult; status is a plain
    /// string, so nothing stops other values being assigned.
    /// </summary>
    public static class DeploymentConstants
    {
        /// <summary>
        /// The schema version this configuration API supports.
        /// </summary>
        public const string SchemaVersion = "1.0";

        /// <summary>
        /// 'ready' assigned when some resource is ready to be worked on.
        /// </summary>
        public const string StatusReady = "ready";

        /// <summary>
        /// 'updating' status that applies when some resource is in the middle of being updated.
        /// </summary>
        public const string StatusUpdating = "updating";

        /// <summary>
        /// 'error' status that applies when an operation has failed.
        /// </summary>
        public const string StatusError = "error";
    }
}
