namespace Obrotro.Diagnostics.Tracing
{
    // some provider support replicating tracing to another target
    internal interface IReplicatingProvider
    {
        /// <summary>
        /// The target that traces are copied to. It may be null, meaning no copy is made.
        /// </summary>
        ITraceProvider ReplicateToProvider { get; set; }
    }
}
