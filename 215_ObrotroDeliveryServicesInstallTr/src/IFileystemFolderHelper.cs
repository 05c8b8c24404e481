namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    using System;

    /// <summary>
    /// Classes implementing the interface are providing helper to folders in the different ways.
    /// </summary>
    public interface IFileystemFolderHelper
    {
        /// <summary>
        /// Gets the folders paths which are locked by the system.
        /// </summary>
        /// <param name="tracer">The tracer to be called.</param>
        /// <param name="paths">The paths to scan.</param>
        /// <returns>The found paths.</returns>
        string[] GetLockedFolders(Action<string> tracer, params string[] paths);
    }
}
