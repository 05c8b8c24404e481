/*
 * Reads the CAS data held by the roaming service and writes it to the pipeline, or writes nothing
 * but a verbose message when that data is empty. Any exception is logged, traced and turned into a
 * non-terminating error, so the pipeline continues.
 */
using System;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    [CmdletDescription(Synopsis = "Gets the existing CAS data", DetailedDescription = "Gets the existing CAS data stored in the roaming web.config of your StoreFront deployment.")]
    [CmdletExample(
        ExampleName = "Display CAS data",
        ExampleCommand = "Get-STFCasConfiguration",
        ExampleRemarks = "Returns the existing CAS data stored in the roaming web.config file. This data is shared by all Stores."
        )]
    [Cmdlet(VerbsCommon.Get, "STF" + GetCasConfiguration.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetCasConfiguration : RoamingCmdletBase
    {
        public const string Noun = "CasConfiguration";

        protected override void ProcessRecord()
        {
            try
            {
                CasConfiguration casConfiguration = RoamingService.CasConfiguration;
                // An empty configuration yields no output object at all; callers see only the
                // verbose line, and only when -Verbose is set.
                if (casConfiguration.IsEmpty())
                {
                    WriteVerbose("CAS Configuration is empty.");
                    return;
                }
                WriteObject(casConfiguration);
            }
            catch (Exception e)
            {
                LogException(e, 7, 2859, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                // The exception's full type name becomes the error ID, for example
                // System.IO.IOException.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
