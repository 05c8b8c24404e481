/*
 * Implements Unprotect-STFConfigurationExport, which runs Unprotect-DSConfigurationExport, with
 * the ConfigurationManagement.psm1 module, to write a decrypted copy of an encrypted configuration
 * archive into OutputFolder. All three parameters are mandatory and are forwarded unchanged in one
 * ordered dictionary, with no optional keys. Unlike export and import, no log file is read
 * afterwards; a fixed confirmation string is written once the command returns without throwing.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.PowerShell;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront
{
    // The description and example attributes carry text only. SupportsShouldProcess enables
    // -WhatIf and -Confirm, which ProcessRecord honours before calling the command.
    [CmdletDescription("Creates a decrypted copy of the supplied ctxzip file containing configuration elements that form a Obrotro StoreFront deployment using the supplied PSCredential.")]
    [CmdletExample(ExampleName = "Decrypt Config Export",
        ExampleCommand = "Unprotect-STFConfigurationExport -encryptedConfigurationZip '$env:userprofile\\desktop\\ConfigBackup.ctxzip' -credential $CredObject -outputFolder 'C:\\exampleFolder\\exampleSubfolder' -Force",
        ExampleRemarks = "Using the password supplied in $CredObject this will decrypt and convert the ConfigBackup.ctxzip backup archive to an unencrypted .zip backup archive and save it to C:\\exampleFolder\\exampleSubfolder\\ConfigBackup.zip overwriting any existing ConfigBackup.zip files that may exist at that location." +
        "\r\n\r\nExample PSCredential:" +
        "\r\n\r\n$User = Any non empty string will suffice here. The exported configuration is secured by only using the $Password." +
        "\r\n$Password = 'Secret'" +
        "\r\n$Password = $Password | ConvertTo-SecureString -asPlainText -Force" +
        "\r\n$CredObject = New-Object System.Management.Automation.PSCredential($User,$Password)" +
        " \r\n\r\nCreate a PowerShell credential object containing a username and password for symmetric encryption and decryption of configuration backup archives. PowerShell credential objects store passwords as secure strings in memory." +
        "\r\nThe user is irrelevant but mandatory to create a PowerShell credential object. The example code uses the currently logged in user.  " +
        "\r\nThe password is used for symmetric encryption/decryption of the backup archive. NOTE: The password DOES NOT need to match the user's password to create a valid credential object.")]
    [Cmdlet(VerbsSecurity.Unprotect, "STFConfigurationExport", SupportsShouldProcess = true)]
    public class UnprotectConfigurationExport : SDKCmdletBase
    {
        private const string Noun = "ConfigurationExport";
        private const string UnprotectConfig = "Unprotect-DSConfigurationExport";
        private const string FrameworkCommandsSnapin = "Obrotro.DeliveryServices.Framework.Commands";

        // This instance initializer reads a static field declared below. Static initializers run
        // first, so the module path is already set here.
        private readonly string[] RequiredModuleStrings = new[]
        {
            ConfigurationManagementModule
        };

        // Computed once per process, when the type is initialized, from the registry's install
        // directory.
        private static readonly string ConfigurationManagementModule = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets\\ConfigurationManagement.psm1");

        // Passed on unchanged as encryptedConfigurationZip. This cmdlet checks neither the
        // extension nor whether the file exists.
        [Parameter(Mandatory = true,
            ValueFromPipeline = true,
            HelpMessage = "The path to the backup archive WITH its correct file extension .ctxzip")]
        [ValidateNotNullOrEmpty]
        public string EncryptedConfigurationZip { get; set; }

        // Mandatory here, unlike in export and import, where the credential is optional and
        // forwarded only when non-null. In this cmdlet it is always placed in the dictionary.
        [Parameter(Mandatory = true,
            ValueFromPipeline = false,
            HelpMessage =
                "A predefined PowerShell credential object containing the same password that was used to export the backup archive.")]
        public PSCredential Credential { get; set; }

        // Passed on unchanged as outputFolder. The name of the decrypted file written there is
        // left to the called command.
        [Parameter(Mandatory = true,
            ValueFromPipeline = false,
            HelpMessage = "The folder that the resultant decrypted configuration zip file should be saved to.")]
        public string OutputFolder { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", CmdletName));

                // With -WhatIf, or when the user declines under -Confirm, no decryption runs and
                // no message is written.
                if (!ShouldProcess(CmdletName))
                {
                    return;
                }

                // The same three keys are always sent in this order. They are the parameter names
                // given to Unprotect-DSConfigurationExport.
                var orderedDictionary = new System.Collections.Specialized.OrderedDictionary
                {
                        { "encryptedConfigurationZip", EncryptedConfigurationZip },
                        { "credential", Credential },
                        { "outputFolder", OutputFolder }
                    };

                var commandRunner = new SimplePowerShellProvider();
                // This is the only step that reads or writes an archive. Its return value is not
                // inspected; only an exception changes what happens next.
                commandRunner.ExecuteCommand(RequiredModuleStrings, UnprotectConfig, orderedDictionary,
                    new[] { FrameworkCommandsSnapin });

                // This message is written only when ExecuteCommand returns normally, since any
                // exception skips straight to the catch. It is a fixed string and does not confirm
                // that the output file exists.
                WriteObject("Configuration archive decrypted.");
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception e)
            {
                // Same logging and wrapping pattern as export and import, with the
                // SetDiagnosticError resource text formatted around the exception message and the
                // original kept as InnerException.
                LogException(e, 11, 2852, false);
                WriteError(new ErrorRecord(
                    new Exception(String.Format(Properties.Resources.SetDiagnosticError, e.Message), e),
                    e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
