/*
 * Holds a command and its parameter text, rendering both as a single "Command: ..." line.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Events
{
    public class PowerShellCommandExecutionDetails
    {
        public string Command { get; set; }
        public string Parameters { get; set; }

        [Localizable(false)]
        public override string ToString()
        {
            // Doubled braces let a later format call print "{x}" literally, not as a placeholder.
            string parameters = Parameters.Replace("{", "{{").Replace("}", "}}");
            return string.Format("Command: {0} {1}", Command, parameters);
        }
    }
}
