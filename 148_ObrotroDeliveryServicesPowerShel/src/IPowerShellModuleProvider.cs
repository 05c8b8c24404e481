namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Interface for providing details and services for executing PowerShell commands
    /// </summary>
    public interface IPowerShellModuleProvider
    {
        /// <summary>
        /// Provides the Name of the module
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Provides the file name of the module to be used for loading PowerShell commands
        /// </summary>
        string ModuleFile { get; }

        /// <summary>
        /// Provides a path to PowerShell script specific to the module
        /// </summary>
        /// <returns>Path to module's PowerShell file</returns>
        string GetModulePath();
    }
}
