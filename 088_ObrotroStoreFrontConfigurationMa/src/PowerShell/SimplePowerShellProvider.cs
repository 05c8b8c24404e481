namespace Obrotro.StoreFront.ConfigurationManager.PowerShell
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    /// <summary>
    /// Runs one command in a new runspace that loads the given modules, after adding the given snap-ins.
    /// </summary>
    public class SimplePowerShellProvider : IPowerShellProvider
    {
        public object ExecuteCommand(string[] modules, string command, IDictionary parameters = null, string[] snapIns = null)
        {
            var sessionState = InitialSessionState.CreateDefault();
            if (modules != null && modules.Length > 0)
            {
                sessionState.ImportPSModule(modules);
            }

            using (var runspace = RunspaceFactory.CreateRunspace(sessionState))
            using (var powerShell = System.Management.Automation.PowerShell.Create())
            {
                runspace.Open();
                powerShell.Runspace = runspace;
                foreach (var snapIn in snapIns ?? new string[0])
                {
                    powerShell.AddCommand("Add-PSSnapin").AddParameter("Name", snapIn).Invoke();
                    ThrowOnError(powerShell, "Add-PSSnapin " + snapIn);
                    powerShell.Commands.Clear();
                }

                powerShell.AddCommand(command);
                if (parameters != null)
                {
                    powerShell.AddParameters(parameters);
                }

                var results = powerShell.Invoke();
                ThrowOnError(powerShell, command);
                return results;
            }
        }

        private static void ThrowOnError(System.Management.Automation.PowerShell powerShell, string command)
        {
            var error = powerShell.Streams.Error.FirstOrDefault();
            if (error != null)
            {
                throw new InvalidOperationException(string.Format("{0} failed: {1}", command, error), error.Exception);
            }
        }
    }
}
