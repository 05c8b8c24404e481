/*
 * A PowerShell cmdlet that sets StoreFront trace levels by forwarding to the Set-DSTraceLevel
 * command from the framework commands snap-in. The parameter set used decides the target: one
 * feature instance, all instances, all user-facing services, or a single configuration file.
 * Arguments are collected in an ordered dictionary that starts with TraceLevel. The target is
 * added next, and file count and file size are added only when the caller supplied them. The
 * dictionary is then run through SimplePowerShellProvider. Confirmation is requested first, and
 * any failure is logged and reported as a non-terminating error.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.DeliveryServices.Framework.Commands;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Security;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.PowerShell;
using Obrotro.StoreFront.Properties;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront
{
    /// <summary>
    /// Configures service tracing
    /// </summary>
    [CmdletDescription("Configure StoreFront diagnostics", "Configure StoreFront service tracing and logging.")]
    [CmdletExample(ExampleName = "Enable all tracing", ExampleCommand = @"Set-STFDiagnostics -All 'Verbose'", ExampleRemarks = "Configures all StoreFront services to perform verbose level tracing useful for identifying configuration issues.")]
    [CmdletExample(ExampleName = "Enable tracing on the Store", ExampleCommand = "$store = Get-STFStoreService /Obrotro/Store\r\nSet-STFDiagnostics -Service $store -TraceLevel Verbose", ExampleRemarks = "Configures the Store service at /Obrotro/Store to perform verbose level tracing useful for identifying configuration issues.")]  
    [Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class SetDiagnostics : SDKCmdletBase
    {
        /// <summary>
        /// Combined with the Set verb in the Cmdlet attribute, giving Set-STFDiagnostics.
        /// </summary>
        private const string Noun = "Diagnostics";
        /// <summary>
        /// ProcessRecord compares ParameterSetName against these four names to choose which target
        /// argument to pass on.
        /// </summary>
        protected const string SingleInstanceParameterSet = "SingleInstance";
        /// <summary>
        /// Set used by the All switch.
        /// </summary>
        protected const string AllInstancesParameterSet = "AllInstances";
        /// <summary>
        /// This string is also used directly as the argument key passed to Set-DSTraceLevel.
        /// </summary>
        protected const string AllUserFacingServicesParameterSet = "AllUserFacingServices";
        /// <summary>
        /// Set used by the ConfigFile parameter.
        /// </summary>
        protected const string ConfigurationFileParameterSet = "ConfigurationFile";
        /// <summary>
        /// The command actually run to change tracing.
        /// </summary>
        private const string SetDSTraceLevelCmd = "Set-DSTraceLevel";
        /// <summary>
        /// Snap-in passed to ExecuteCommand so that Set-DSTraceLevel can be found.
        /// </summary>
        const string FrameworkCommandsSnapin = @"Obrotro.DeliveryServices.Framework.Commands";

        /// <summary>
        /// Service instance to specify trace level for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = SingleInstanceParameterSet, HelpMessage = "The StoreFront service for which tracing should be updated. For example: StoreService, AuthenticationService, WebReceiver.")]
        [ValidateNotNullOrEmpty]
        public IConfigBasedFeature Service { get; set; }

        /// <summary>
        /// Specifies if trace level should be set for all instances and services
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AllInstancesParameterSet, HelpMessage = "A flag indicating that tracing should be updated for all instances and services.")]
        public SwitchParameter All { get; set; }

        /// <summary>
        /// Specifies if trace level should be set for all instances and user facing services (e.g. credential wallet is not user facing, so excluded from this option)
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AllUserFacingServicesParameterSet, HelpMessage = "A flag indicating that tracing should be updated for all instances and services except the credential Wallet.")]
        public SwitchParameter AllUserFacingServices { get; set; }

        /// <summary>
        /// Specifies a specific configuration file for trace level to be set for. StoreFront logging must be enabled in the configuration file for tracing to take effect.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ConfigurationFileParameterSet, HelpMessage = "A specific configuration file for which tracing should be updated.")]
        [ValidateNotNullOrEmpty]
        public string ConfigFile { get; set; }

        /// <summary>
        /// The trace level to set
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The trace level to set.")]
        public TraceLevel TraceLevel { get; set; }

        /// <summary>
        /// The file size in KB to configure for each trace file
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false, HelpMessage = "The trace file size in KB.")]
        public int FileSizeKb { get; set; }

        /// <summary>
        /// The number of trace files to maintain.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false, HelpMessage = "The number of trace files to maintain.")]
        public int FileCount { get; set; }

        /// <summary>
        /// Runs once per pipeline record. With piped services or config files, each one is handled
        /// and confirmed separately.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Trace entry marker; a matching completion line is written only on success.
                DSCmdletBase.TraceLine(string.Format(CultureInfo.CurrentCulture, "{0}::ProcessRecord", CmdletName));

                // Confirmation comes before any lookup, so declining makes no changes and raises
                // no missing-service or missing-file errors.
                if (!ShouldProcess(CmdletName))
                {
                    return;
                }

                // OrderedDictionary keeps insertion order, so TraceLevel is always the first
                // argument, followed by the target and then the optional settings.
                var cmdArgs = new OrderedDictionary
                                  {
                                      {@"TraceLevel", TraceLevel},
                                  };

                // Declared here but assigned only after every argument check has passed.
                SimplePowerShellProvider ps;

                if (ParameterSetName.Equals(SingleInstanceParameterSet))
                {
                    // The piped service object is used only for its FeatureInstanceId. The live
                    // instance is fetched from the controller and passed on.
                    var feature = FrameworkManagement.FrameworkController.GetInstance(Service.FeatureInstanceId);

                    if (feature == null)
                    {
                        // An unknown instance id becomes an exception, which the catch below
                        // reports as an error record.
                        throw new FeatureInstanceNotFoundException(String.Format(CultureInfo.CurrentCulture, Resources.ServiceNotFound, Service));
                    }

                    cmdArgs.Add("FeatureInstance", feature);
                }
                else if (ParameterSetName.Equals(AllInstancesParameterSet))
                {
                    // The target key is added with a null value, like the user-facing case below.
                    cmdArgs.Add("All", null);
                }
                else if (ParameterSetName.Equals(AllUserFacingServicesParameterSet))
                {
                    // The parameter set name itself is the key, so the argument passed is named
                    // AllUserFacingServices.
                    cmdArgs.Add(AllUserFacingServicesParameterSet, null);
                }
                else if (ParameterSetName.Equals(ConfigurationFileParameterSet))
                {
                    // The file is checked locally, so a wrong path fails here rather than inside
                    // the forwarded command.
                    if (!File.Exists(ConfigFile))
                    {
                        throw new FileNotFoundException(Resources.ConfigurationFileNotFound, ConfigFile);
                    }

                    // The path is forwarded exactly as the caller gave it.
                    cmdArgs.Add("ConfigFile", ConfigFile);
                }
                else
                {
                    // Reached only if the bound parameter set matches none of the four names;
                    // nothing is run.
                    WriteWarning("No trace targets specified.");
                    return;
                }

                // The check is on presence rather than value, so the default of 0 is never
                // forwarded when the caller left the parameter out.
                if (ParameterIsPresent("FileCount"))
                {
                    cmdArgs.Add("FileCount", FileCount);
                }

                // Same presence rule for the trace file size, forwarded under the key FileSizeKB.
                if (ParameterIsPresent("FileSizeKB"))
                {
                    cmdArgs.Add("FileSizeKB", FileSizeKb);
                }

                // The provider is created only once all arguments are validated.
                ps = new SimplePowerShellProvider();

                // Runs Set-DSTraceLevel with the assembled arguments and the framework commands
                // snap-in.
                ps.ExecuteCommand(null, SetDSTraceLevelCmd, cmdArgs, new[] { FrameworkCommandsSnapin });

                // Written only when the command returns without throwing.
                DSCmdletBase.TraceLine(string.Format(CultureInfo.CurrentCulture, "{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception e)
            {
                // The exception is logged before it is written as an error record.
                LogException(e, 11, 2852);

                // Wraps the failure in a localized message and keeps the original exception as the
                // inner exception.
                WriteError(new ErrorRecord(
                    new Exception(String.Format(CultureInfo.CurrentCulture, Resources.SetDiagnosticError, e.Message), e),
                    e.GetType().FullName,
                    ErrorCategory.NotSpecified,
                    null));
            }
        }
    }

}
