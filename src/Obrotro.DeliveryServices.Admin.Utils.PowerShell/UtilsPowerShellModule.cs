// The admin utilities' script module ("UtilsModule"), and the command the utilities business logic runs
// its script commands with.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    [Localizable(false)]
    public class UtilsPowerShellModule : PowerShellModule
    {
        public const string ModuleName = "UtilsModule";

        public UtilsPowerShellModule(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Name = ModuleName;
            ModuleFile = @"Cmdlets\UtilsModule.psm1";
        }

        /// <summary>Runs a command of the loaded modules; its results, or null when it gave none.</summary>
        internal static Collection<PSObject> Run(ICommandRunnerFactory factory, string commandText, Dictionary<string, object> parameters = null)
        {
            var command = new UtilsCommand(commandText, parameters);
            factory.Create().RunCommand(command);
            return command.Results;
        }

        private class UtilsCommand : PowerShellCommandWithResultsBase
        {
            public UtilsCommand(string commandText, Dictionary<string, object> parameters)
            {
                CommandText = commandText;
                foreach (var parameter in parameters ?? new Dictionary<string, object>())
                {
                    Parameters.Add(parameter.Key, parameter.Value);
                }
            }

            public Collection<PSObject> Results { get; private set; }

            protected override void ExtractResults(Collection<PSObject> results)
            {
                Results = results;
            }
        }
    }
}
