/*
 * Implements Get-STFVersion by reading the ProductVersion property from the StoreFront registry
 * and writing it as a System.Version. A missing property is turned into an exception. That case,
 * like a value that does not parse, is reported as a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront
{
    [CmdletDescription("Get the StoreFront version number", "Get the StoreFront version number in the format Major.Minor.Build.Revision.")]
    [CmdletExample(ExampleName = "Get the version number", ExampleCommand = "Get-STFVersion",
        ExampleRemarks = "Get the StoreFront version number.", ExampleOutput =
        "Major  Minor  Build  Revision\r\n-----  -----  -----  --------\r\n3      1      0      1")]
    [Cmdlet(VerbsCommon.Get, "STFVersion",
        SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(Version))]
    public class GetVersion : SDKCmdletBase
    {
        private const string Noun = "Version";

        protected override void ProcessRecord()
        {
            try
            {
                var version = StoreFrontRegistry.GetMetaInstallerProperty("ProductVersion");
                if (version != null)
                {
                    WriteObject(new Version(version.ToString()));
                }
                else
                {
                    throw new Exception("No StoreFront version found");
                }
            }
            catch (Exception e)
            {
                LogException(e, 4, 2852, false);
                // Unlike the other cmdlets, the exception is not wrapped in a resource message, so
                // the user sees its own text, such as 'No StoreFront version found'.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
