/*
 * Implements the Export-STFConfiguration cmdlet by delegating the export to the
 * Export-DSConfiguration command, passing it the ConfigurationManagement.psm1 module from the
 * install directory, then echoing the log that the export leaves in the target folder.
 * ProcessRecord collects the bound parameters into an ordered dictionary. It hands that
 * dictionary, the module list and the framework snap-in name to
 * SimplePowerShellProvider.ExecuteCommand, then reads StoreFront_ExportLog.txt back from
 * TargetFolder. Any failure along this path, including a missing log, is logged and reported as a
 * non-terminating error rather than thrown out of the cmdlet.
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
    // The description and example attributes carry text only. The Cmdlet attribute sets the
    // Export-STFConfiguration name, and SupportsShouldProcess enables -WhatIf and -Confirm, which
    // ProcessRecord honours through ShouldProcess before doing any work.
    [CmdletDescription("Exports a zip file containing configuration elements that form a Obrotro StoreFront deployment. This zip file may be unencrypted in the form of a '.zip' file or encrypted in the form of a '.ctxzip'.")]
    [CmdletExample(ExampleName = "Basic Config Export", ExampleCommand = "Export-STFConfiguration -$targetFolder '$env:userprofile\\desktop\\' -zipFileName 'ConfigBackup' -NoEncryption",
        ExampleRemarks = "This example creates an unencrypted '.zip' file at '$env:userprofile\\desktop\\' called ConfigBackup.")]
    [CmdletExample(ExampleName = "Encrypted Config Export", ExampleCommand = "Export-STFConfiguration -$targetFolder '$env:userprofile\\desktop' -zipFileName 'ConfigBackup' -credential $CredObject",
        ExampleRemarks = "This example creates an encrypted .ctxzip file as above using a pre-defined PSCredential object." +
                         "\r\n\r\nExample PSCredential:" +
                         "\r\n\r\n$User = Any non empty string will suffice here. The exported configuration is secured by only using the $Password." +
                         "\r\n$Password = 'Secret'" +
                         "\r\n$Password = $Password | ConvertTo-SecureString -asPlainText -Force" +
                         "\r\n$CredObject = New-Object System.Management.Automation.PSCredential($User,$Password)" +
                         " \r\n\r\nCreate a PowerShell credential object containing a username and password for symmetric encryption and decryption of configuration backup archives. PowerShell credential objects store passwords as secure strings in memory." +
                         "\r\nThe user is irrelevant but mandatory to create a PowerShell credential object. The example code uses the currently logged in user.  " +
                         "\r\nThe password is used for symmetric encryption/decryption of the backup archive. NOTE: The password DOES NOT need to match the user's password to create a valid credential object.")]
    [Cmdlet(VerbsData.Export, "STFConfiguration", SupportsShouldProcess = true)]
    public class ExportConfiguration : SDKCmdletBase
    {
        private const string Noun = "Configuration";
        // This is the command name handed to ExecuteCommand. The module paths and snap-in name are
        // passed alongside it so that the command can be resolved when it runs.
        private const string ExportConfig = "Export-DSConfiguration";
        private const string FrameworkCommandsSnapin = "Obrotro.DeliveryServices.Framework.Commands";
        // Fixed log file name. It is joined to TargetFolder after the export, so the log is looked
        // for in the same folder the archive was exported to.
        private const string ExportLogFileName = "StoreFront_ExportLog.txt";

        // This instance field initializer reads a static field declared further down. C# runs all
        // static initializers before any instance is built, so ConfigurationManagementModule
        // already holds its path here.
        private readonly string[] RequiredModuleStrings = new[]
        {
            ConfigurationManagementModule
        };

        /// <summary>
        /// Path to this module file.
        /// </summary>
        private static readonly string ConfigurationManagementModule = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets\\ConfigurationManagement.psm1");

        // Passed on as targetFolder, and reused afterwards as the folder from which the export log
        // is read.
        [Parameter(Mandatory = true,
            ValueFromPipeline = true,
            HelpMessage = "The folder to export the backup archive to.")]
        [ValidateNotNullOrEmpty]
        public string TargetFolder { get; set; }

        // Passed through unchanged as zipFileName. This cmdlet adds no extension and does no check
        // on the name.
        [Parameter(Mandatory = true,
            ValueFromPipeline = true,
            HelpMessage = "The name of the backup archive WITHOUT its file extension.")]
        [ValidateNotNullOrEmpty]
        public string ZipFileName { get; set; }

        // Added to the parameter set only when it is non-null, so omitting it leaves the
        // credential key out entirely.
        [Parameter(Mandatory = false,
            ValueFromPipeline = false,
            HelpMessage =
                "Use this parameter if you wish to encrypt the exported configuration.  The backup archive will have the file extension .ctxzip.")]
        public PSCredential Credential { get; set; }

        [Parameter(Mandatory = false,
            ValueFromPipeline = false,
            HelpMessage =
                "Use the force parameter to silently overwrite any previous backups with the same name as the one you are currently exporting.")]
        public SwitchParameter Force { get; set; }

        [Parameter(Mandatory = false,
            ValueFromPipeline = true,
            HelpMessage =
                "Use this parameter if you wish to export the configuration unencrypted.  The backup archive will have the file extension .zip.")]
        public SwitchParameter NoEncryption { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", CmdletName));

                // With -WhatIf, or when the user declines under -Confirm, ShouldProcess returns
                // false. Nothing is then exported or read, and the completion trace is skipped.
                if (!ShouldProcess(CmdletName))
                {
                    return;
                }

                // OrderedDictionary keeps insertion order, so the two mandatory values always come
                // first and optional entries follow in the order checked below. The keys are the
                // parameter names given to Export-DSConfiguration.
                var orderedDictionary = new System.Collections.Specialized.OrderedDictionary
                                        {
                                            { "targetFolder", TargetFolder },
                                            { "zipFileName", ZipFileName }
                                        };
                if (Credential != null)
                {
                    orderedDictionary.Add("credential", Credential);
                }
                // Switches are added only when set, so an absent switch is omitted rather than
                // passed as false. Force and NoEncryption are checked independently, so both can
                // be forwarded together.
                if (Force)
                {
                    orderedDictionary.Add("force", Force);
                }
                if (NoEncryption)
                {
                    orderedDictionary.Add("noEncryption", NoEncryption);
                }

                var commandRunner = new SimplePowerShellProvider();
                commandRunner.ExecuteCommand(RequiredModuleStrings, ExportConfig, orderedDictionary,
                    new[] { FrameworkCommandsSnapin });
                // Example: TargetFolder 'C:\Backups' gives 'C:\Backups\StoreFront_ExportLog.txt'.
                // If that file is not there, ReadAllText throws, and the catch reports an error
                // even though ExecuteCommand has already returned.
                string logPath = System.IO.Path.Combine(TargetFolder, ExportLogFileName);
                var backupOutputLog = System.IO.File.ReadAllText(logPath);
                // The whole log is written to the pipeline as one string object.
                WriteObject(backupOutputLog);

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception e)
            {
                // The numeric arguments are passed to the base class logger as they stand. The
                // exception is then wrapped with the SetDiagnosticError resource text formatted
                // around its message, keeping the original as InnerException and using its type's
                // full name as the error id.
                LogException(e, 11, 2852, false);
                WriteError(new ErrorRecord(
                    new Exception(String.Format(Properties.Resources.SetDiagnosticError, e.Message), e),
                    e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
