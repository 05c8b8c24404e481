namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Interface for executing PowerShell command
    /// </summary>
    public interface ICommandRunner
    {
        /// <summary>
        /// Executes a PowerShell command and returns results
        /// </summary>
        /// <param name="command">Command to execute</param>
        void RunCommand(IPowerShellCommand command);
    }
}
