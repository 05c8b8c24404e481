/*
 * Implements Import-STFConfiguration by running Import-DSConfiguration through
 * SimplePowerShellProvider with four management modules from the install directory, then echoing
 * the import log. ProcessRecord builds the parameter dictionary from the mandatory archive path
 * plus whichever optional values were supplied. It runs the command, then reads
 * StoreFront_ImportLog.txt from the folder that holds the archive. ShouldProcess gates all of
 * this, and failures are logged and surfaced as non-terminating errors.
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
    [CmdletDescription("Imports a zip file containing configuration elements that form a Obrotro StoreFront deployment. This zip file may be unencrypted in the form of a '.zip' file or encrypted in the form of a '.ctxzip'.")]
    [CmdletExample(ExampleName = "Basic Config Import", ExampleCommand = "Import-STFConfiguration -configurationZip '$env:userprofile\\desktop\\ConfigBackup.zip'",
        ExampleRemarks = "This will import the ConfigBackup.zip configuration archive using the host base url and site id from the exported configuration.")]
    [CmdletExample(ExampleName = "Import Config to Configure an Unconfigured Machine", ExampleCommand = "Import-STFConfiguration -configurationZip '$env:userprofile\\desktop\\ConfigBackup.zip' -hostBaseUrl 'https://storefront.example.com'",
        ExampleRemarks = "Using the password supplied in $CredObject this cmdlet will decrypt and import the ConfigBackup.ctxzip backup archive using the host base url and site id from the exported configuration." +
                         "\r\n    " +
                         "\r\nExample PSCredential:" +
                         "\r\n\r\n$User = Any non empty string will suffice here. The exported configuration is secured by only using the $Password." +
                         "\r\n$Password = 'Secret'" +
                         "\r\n$Password = $Password | ConvertTo-SecureString -asPlainText -Force" +
                         "\r\n$CredObject = New-Object System.Management.Automation.PSCredential($User,$Password)" +
                         " \r\n\r\nCreate a PowerShell credential object containing a username and password for symmetric encryption and decryption of configuration backup archives. PowerShell credential objects store passwords as secure strings in memory." +
                         "\r\nThe user is irrelevant but mandatory to create a PowerShell credential object. The example code uses the currently logged in user.  " +
                         "\r\nThe password is used for symmetric encryption/decryption of the backup archive. NOTE: The password DOES NOT need to match the user's password to create a valid credential object.")]
    [Cmdlet(VerbsData.Import, "STFConfiguration", SupportsShouldProcess = true)]
    public class ImportConfiguration : SDKCmdletBase
    {
        private const string Noun = "Configuration";
        // This is the command name handed to ExecuteCommand, together with the module paths and
        // the snap-in name needed to resolve it.
        private const string ImportConfig = "Import-DSConfiguration";
        private const string FrameworkCommandsSnapin = "Obrotro.DeliveryServices.Framework.Commands";
        private const string ImportLogFileName = "StoreFront_ImportLog.txt";

        // All four entries come from static fields, which C# initializes before this instance
        // field, so each holds its path here. The array order is the order in which the modules
        // are handed to ExecuteCommand.
        private readonly string[] RequiredModuleStrings = new[]
        {
            ConfigurationManagementModule,
            UtilsModule,
            ClusterConfigurationModule,
            ConfigurationReplicationModule
        };

        /// <summary>
        /// Paths to this file (and depndant modules.)
        /// </summary>
        private static readonly string ConfigurationManagementModule = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets\\ConfigurationManagement.psm1");
        // Like the path above, each of these is computed once per process, when the type is
        // initialized, from the registry's install directory.
        private static readonly string UtilsModule = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets\\UtilsModule.psm1");
        private static readonly string ClusterConfigurationModule = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets\\ClusterConfigurationModule.psm1");
        private static readonly string ConfigurationReplicationModule = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets\\ConfigurationReplicationModule.psm1");

        // Passed on unchanged as configurationZip. Its directory part is also where the import log
        // is looked for afterwards.
        [Parameter(Mandatory = true,
            ValueFromPipeline = false,
            HelpMessage = "The name of the backup archive WITH its correct file extension such as .ctxzip or .zip.")]
        [ValidateNotNullOrEmpty]
        public string ConfigurationZip { get; set; }

        [Parameter(Mandatory = false,
            ValueFromPipeline = false,
            HelpMessage = "A predefined PowerShell credential object containing the same password that was used to export the backup archive.")]
        public PSCredential Credential { get; set; }

        // Forwarded only when it is non-empty, so an empty string behaves exactly like omitting
        // the parameter.
        [Parameter(Mandatory = false,
            ValueFromPipeline = true,
            HelpMessage = "Specify if you wish to use a HostBaseURL other than the one contained in the configuration backup you are importing. Mandatory if importing onto a factory default Storefront installation.")]
        public string HostBaseUrl { get; set; }

        // SiteId is a long, so when it is not supplied it holds 0. That is why ProcessRecord tests
        // for its presence instead of its value.
        [Parameter(Mandatory = false,
            ValueFromPipeline = false,
            HelpMessage =
                "(DEPRECATED - The -siteId parameter is deprecated as of StoreFront 3.6 and is no longer required.) The IIS SiteID for the Storefront website. Typically 1.")]
        public long SiteId { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", CmdletName));

                // With -WhatIf, or when the user declines under -Confirm, nothing is imported and
                // no log is read.
                if (!ShouldProcess(CmdletName))
                {
                    return;
                }

                // Only configurationZip is always present; every other key is added conditionally
                // below. The keys are the parameter names given to Import-DSConfiguration.
                var orderedDictionary = new System.Collections.Specialized.OrderedDictionary
                                        {
                                            { "configurationZip", ConfigurationZip }
                                        };
                if (Credential != null)
                {
                    orderedDictionary.Add("credential", Credential);
                }
                if (!string.IsNullOrEmpty(HostBaseUrl))
                {
                    orderedDictionary.Add("hostbaseUrl", HostBaseUrl);
                }
                // The check is on whether -SiteId was supplied, because its value alone cannot
                // tell an omitted parameter from an explicit 0. When it was supplied, the value is
                // still forwarded and a deprecation warning is written.
                if (ParameterIsPresent("SiteId"))
                {
                    orderedDictionary.Add("siteId", SiteId);
                    WriteWarning("The -siteId parameter is deprecated as of StoreFront 3.6 and is no longer required.");
                }

                var commandRunner = new SimplePowerShellProvider();
                commandRunner.ExecuteCommand(RequiredModuleStrings, ImportConfig, orderedDictionary,
                    new[] { FrameworkCommandsSnapin });
                //Read import status log then output
                var importPath = System.IO.Path.GetDirectoryName(ConfigurationZip);
                // GetDirectoryName returns null for a root path, and then no log is read. For a
                // bare name such as 'ConfigBackup.zip' it returns an empty string, so Combine
                // yields just the log name, which is resolved against the process working
                // directory. Example: 'C:\Users\a\desktop\ConfigBackup.zip' gives
                // 'C:\Users\a\desktop\StoreFront_ImportLog.txt'.
                if (importPath != null)
                {
                    string logPath = System.IO.Path.Combine(importPath, ImportLogFileName);
                    // If the log file is absent, ReadAllText throws and the catch reports an error
                    // even though ExecuteCommand has already returned.
                    var restoreOutputLog = System.IO.File.ReadAllText(logPath);
                    WriteObject(restoreOutputLog);
                }

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception e)
            {
                // Same logging and wrapping pattern as the export cmdlet, including its
                // SetDiagnosticError resource text, with the original exception kept as
                // InnerException.
                LogException(e, 11, 2852, false);
                WriteError(new ErrorRecord(
                    new Exception(String.Format(Properties.Resources.SetDiagnosticError, e.Message), e),
                    e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
