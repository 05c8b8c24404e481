using System;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Interface for factory object that is used for executing PowerShell commands
    /// </summary>
    public interface ICommandRunnerFactory : IDisposable
    {
        /// <summary>
        /// Path for locating PowerShell modules
        /// </summary>
        string Folder { get; set; }

        /// <summary>
        /// Check if we have all the things we need to be able to run PowerShell 
        /// scripts successfully
        /// </summary>
        /// <returns>true if it is ready to run simple PowerShell scripts</returns>
        bool CheckPowerShellUsability();

        /// <summary>
        /// Check if we have all the things we need to be able to run PowerShell 
        /// scripts successfully
        /// </summary>
        /// <param name="psPath">Path to PowerShell executable</param>
        /// <returns>true if it is ready to run simple PowerShell scripts</returns>
        bool CheckPowerShellUsability(string psPath);

        /// <summary>
        /// Property to detect if the process execution policy is usable. If this
        /// property is true, it does not mean that the PS script execution policy
        /// will be usable.
        /// </summary>
        bool IsUsableProcessExecutionPolicy { get; }

        /// <summary>
        /// Property whether signing block can be verified.
        /// </summary>
        bool CanVerifySigningBlock { get; }

        /// <summary>
        /// Creates an object that is used to execute PowerShell command
        /// </summary>
        /// <returns>Command runner object</returns>
        ICommandRunner Create();

        /// <summary>
        /// Creates an object that is used to execute PowerShell command
        /// </summary>
        /// <param name="forceNewRunspace">True to force the creation of a new runspace, false to use an 
        /// existing one (if available)</param>
        /// <returns>Command runner object</returns>
        ICommandRunner Create(bool forceNewRunspace);

        /// <summary>
        /// Registers module with the factory so that module file can be loaded
        /// before executing module's commands
        /// </summary>
        /// <param name="module">PowerShell module</param>
        void RegisterModule(IPowerShellModuleProvider module);

        /// <summary>
        /// Registers the snapin .
        /// </summary>
        /// <param name="snapinName">Name of the snapin to register.</param>
        void RegisterSnapin(string snapinName);
    }
}
