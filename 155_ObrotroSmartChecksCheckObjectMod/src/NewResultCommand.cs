/*
 * PowerShell cmdlet New-Result takes no parameters and writes one newly constructed Result for
 * each record processed.
 */
using System.Management.Automation;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet("New", "Result")]
    public class NewResultCommand : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            var result = new Result();
            WriteObject(result);
        }
    }
}
