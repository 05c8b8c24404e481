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
        ConfigurationCompleted
    }
}
