namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    /// <summary>
    /// Carried by SetupCompleteEventArgs to say how setup finished.
    /// </summary>
    public enum SetupCompletedState
    {
        CreatedNewDeployment,
        JoinedCluster,
        BypassedInitialConfiguration,
        ConfigurationCompleted,

        /// <summary>The console itself did the first configuration, out of band of the back end.</summary>
        FirstTimeConfiguration,

        /// <summary>The back end could not tell the state of the site.</summary>
        ProvisioningFailure,

        /// <summary>The back end configured the site.</summary>
        ProvisioningCompleted
    }
}
