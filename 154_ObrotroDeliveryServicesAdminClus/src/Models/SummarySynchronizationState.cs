namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models
{
    /// <summary>
    /// A server's propagation state as the progress rows show it; each member has a
    /// "SummarySynchronizationState_{name}" text in the resources.
    /// </summary>
    public enum SummarySynchronizationState
    {
        NotStarted,
        InProgress,
        Completed,
        Errored
    }
}
