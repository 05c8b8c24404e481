/*
 * Imports one gateway from a NetScaler configuration document into the StoreFront roaming service.
 * ProcessRecord works on a clone of the piped document and narrows it to the gateway chosen by
 * GatewayIndex. It validates that gateway with NetScalerFileParser, asks for confirmation and
 * applies the LogonType and CallbackUrl overrides. It then resolves every STA url through
 * StaManagement before passing the document to NetScalerConfigurationImport. Under -WhatIf the
 * same steps run, but STA failures are only reported and the run ends after the import step.
 * Otherwise the changes can be pushed to the cluster, and any exception becomes a non-terminating
 * error record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.StoreFront.Model.Cluster;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.PowerShellHelp;
using Obrotro.StoreFront.Roaming.Properties;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.WindowsServices.ConfigurationReplication;

namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration.Cmdlets
{
    [CmdletDescription( "Import a NetScaler remote access configuration", "Import a NetScaler remote access configuration supplied by a NetScaler administrator.",
      Notes = "-WhatIf parameter can be used to verify the configuration consistency."
   )]
    [CmdletExample(
      ExampleName = "Import a NetScaler remote access configuration",
      ExampleCommand = "$netscalerConfiguration = Read-STFNetScalerConfiguration –Path C:\\NSG\\Configuration.zip\r\n" +
      "$stasToUpdate = Test-STFSecureTicketAuthority -StaConfigurationObject $netscalerConfiguration\r\n" +
      "Import-STFNetScalerConfiguration -Configuration $netscalerConfiguration",
      ExampleRemarks = "The example reads in a NetScaler configuration package, validates that the Secure Ticket Authorities can be resolved and imports the configuration.\r\n" +
      "If validation errors are found they are output to the pipeline. If propagating to the cluster the progress can be monitored with Wait-STFPublishServerGroupConfiguration"
   )]
    [CmdletExample(
       ExampleName = "Import specific vServer from NetScaler remote access configuration file.",
       ExampleCommand = "$ImportedGateways = Read-STFNetScalerConfiguration -path \"$env: USERPROFILE\\desktop\\GatewayConfig.zip\"\r\n" +
                        "Import-STFNetScalerConfiguration -Configuration $ImportedGateways -GatewayIndex 0\r\n" +
                        "Import-STFNetScalerConfiguration -Configuration $ImportedGateways -GatewayIndex 1\r\n" +
                        "Import-STFNetScalerConfiguration -Configuration $ImportedGateways -GatewayIndex 2",
       ExampleRemarks = "The example reads in a NetScaler configuration package and then imports the first gateway defined in the package, followed by the second and the third." +
       ""
   )]
    [Cmdlet(VerbsData.Import, "STF" + ImportNetScalerConfiguration.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [CmdletRelatedCmdlets(new[] { typeof(ReadNetScalerConfiguration) }, ExternalCmdlets = new[] { "Wait-STFPublishServerGroupConfiguration" })]
    [OutputType(typeof(DocumentValidation))]
    public class ImportNetScalerConfiguration : SDKInstallCmdletBase
    {
        // Shared with the Cmdlet attribute, so the command is exposed as
        // Import-STFNetScalerConfiguration.
        public const string Noun = "NetScalerConfiguration";

        // Bound from the pipeline, so ProcessRecord runs once per piped document; later edits go
        // through the value returned by Clone rather than through this property.
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "A NetScaler configuration to be imported into StoreFront.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public NetScalerConfigurationDocument Configuration
        {
            get;
            set;
        }

        private NetScalerConfigurationDocument CacheConfigurationDocument { get; set; }

        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Propagate configuration changes to other members of the cluster.")]
        public SwitchParameter PropagateChanges { get; set; }

        // Passed to NetScalerConfigurationImport.Import as a list, or as null when the parameter
        // is omitted.
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specify gateways that should be overwritten if the import finds more than one matching gateway that will be overwritten by the import.")]
        [ValidateNotNullOrEmpty]
        public RoamingGateway[] RoamingGatewaysToOverwrite { get; set; }

        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specify that a new gateway should be created rather than update an existing gateway.")]
        public SwitchParameter CreateNew { get; set; }

        // Applied only when the parameter is explicitly bound; ParameterIsPresent tells that case
        // apart from the enum default.
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specify the logon type for a gateway overriding whatever is specified in the configuration document.")]
        public ImportLogonType LogonType { get; set; }

        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Optional callback url to replace the suggested url if it cannot be resolved.")]
        public string CallbackUrl { get; set; }

        // Zero-based index into the document's gateway array; only the selected gateway is kept
        // for validation and import.
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Optional ability to specify which gateway from the configuration which will be imported.")]
        public int GatewayIndex { get; set; }

        public ImportNetScalerConfiguration()
        {
            // With no -GatewayIndex the first gateway in the document is imported.
            GatewayIndex = 0;
        }

        protected override string CmdletToggleName
        {
            get { return "Obrotro.StoreFront.Roaming.NetScalerConfiguration"; }
        }

        protected override void ProcessRecord()
        {
            // We create a cmdlet tracer to wrap the entire execution of this cmdlet
            using (CreateCmdletTracer(this.CmdletName))
            {
                // Every later edit (narrowing the gateways, logon type, callback url) is made
                // through this clone, so the same piped object can be imported again with another
                // GatewayIndex, as the second cmdlet example does.
                NetScalerConfigurationDocument cacheConfigurationDocument = Configuration.Clone();

                try
                {
                    // Verify the specific gateway exists within the configuration document
                    if (GatewayIndex != 0)
                    {
                        // Index zero skips this check. For a document with gateways 0 to 2,
                        // indexes 1 and 2 pass, while 3 or -1 only warn and end this record
                        // without importing anything.
                        if (GatewayIndex >= cacheConfigurationDocument.Document.Gateways.Length || GatewayIndex < 0)
                        {
                            WriteWarning(Resources.GatewayIndexOutOfBounds);
                            return;
                        }
                    }

                    // Copy the specific gateway into the cached configuration document
                    Gateway gateway = cacheConfigurationDocument.Document.Gateways[GatewayIndex];
                    // The clone's gateway array becomes a one-element array, so validation, STA
                    // resolution and import below see only the chosen gateway.
                    cacheConfigurationDocument.Document.Gateways = new Gateway[] { gateway };

                    // A missing default host base url ends the record with a warning before any
                    // validation or change.
                    Uri defaultBaseUri = FrameworkManagement.GetDefaultHostBaseUrl();
                    if (defaultBaseUri == null)
                    {
                        WriteWarning(Resources.DeploymentDoesNotExist);
                        return;
                    }

                    // The zip management tool under the install directory is handed to the parser
                    // through DefaultZipManager.
                    string zipManagementExecutable = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\ConfigurationZipManager.exe");

                    #region Validation steps that can be run without modifying any configuration

                    // Validate the content of the imported document using the StoreFront core validation.
                    // Only validation messages are returned. There is no modification of objects.
                    var netScalerFileParser = new NetScalerFileParser(FrameworkManagement, new DefaultZipManager(zipManagementExecutable));
                    // Gateway certificates are included in the validation, and the call returns
                    // messages without modifying the document.
                    List<DocumentValidation> validationMessages = netScalerFileParser.ValidateNetScalerConfigurationDocument(cacheConfigurationDocument, validateGatewayCertificates: true);
                    // Messages are ordered by severity before they are written. Messages and
                    // warnings are therefore written before the first error ends processing by
                    // throwing.
                    foreach (var message in validationMessages.OrderBy(msg => msg.Severity))
                    {
                        // OrderBy is a stable sort, so messages of equal severity keep the order
                        // the parser produced.
                        switch (message.Severity)
                        {
                            case DocumentValidationSeverity.Message:
                                WriteVerbose(message.Message);
                                break;
                            case DocumentValidationSeverity.Warning:
                                WriteWarning(message.Message);
                                break;
                            case DocumentValidationSeverity.Error:
                                // Present the document error in the exception message.
                                var exception = new Exception(message.Message);
                                // Field details travel in the exception's Data dictionary under
                                // the key Fields; the catch below turns the exception into an
                                // error record built from its message.
                                if (message.Data != null)
                                {
                                    WriteWarning(Resources.CheckInnerException);
                                    exception.Data.Add("Fields", message.Data);
                                }
                                throw exception;
                        }
                    }

                    // DefaultRequestGateway runs this helper executable; the import object is
                    // built here but used only after confirmation.
                    var requestGatewayPath = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "PowerShellSDK\\Modules\\Obrotro.StoreFront.Roaming\\Obrotro.StoreFront.RoamingSta.exe");
                    var configurationImport = new NetScalerConfigurationImport(CertificateManagement, FrameworkManagement, IisUtilities, new DefaultRequestGateway(requestGatewayPath));

                    #endregion

                    // Prompt the User to Continue
                    if (!WhatIf && !ShouldProcess(string.Format("{0}. {1}", Resources.NetScalerImportConfirm, PropagateChanges ? Resources.ChangesWillBePropagated : Resources.ChangesWillNotBePropagated)))
                    {
                        // Declining the prompt, which also states whether changes will be
                        // propagated, ends the record with nothing changed. Under -WhatIf no
                        // prompt is shown and the run continues so it can report what would
                        // happen.
                        return;
                    }

                    if (ParameterIsPresent("LogonType"))
                    {
                        // The enum name is stored as the auth type string of the remaining
                        // gateway.
                        cacheConfigurationDocument.Document.Gateways.ForEach(gw => gw.GatewayAuthType = LogonType.ToString());
                    }
                    else if (!WhatIf && !ShouldProcess(Resources.NetScalerImportConfirm,
                        String.Format(Resources.ImportConfigurationAuthTypeNotSpecified, CmdletName)))
                    {
                        // Reached when -LogonType is absent and the second confirmation is
                        // declined; nothing has been changed at this point.
                        return;
                    }

                    if (ParameterIsPresent("CallbackUrl"))
                    {
                        // Replaces the callback url carried by the document on the selected
                        // gateway.
                        cacheConfigurationDocument.Document.Gateways.ForEach(gw => gw.CallbackUrl = CallbackUrl);
                    }

                    // Update document with any fixed parameters
                    // Confirm STA url associations

                    #region STA validation

                    var requestStaPath = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "PowerShellSDK\\Modules\\Obrotro.StoreFront.Roaming\\Obrotro.StoreFront.RoamingSta.exe");
                    // The STA requests use the same helper executable path as the gateway requests
                    // above.
                    var staManagement = new StaManagement(new DefaultRequestSta(requestStaPath));
                    // Only STAs that fail to resolve are kept; each one is warned about and also
                    // written to the pipeline as a StaValidationStatus.
                    var staToCheck = staManagement.ResolveStas(cacheConfigurationDocument.GetStaUrls()).Where(res => !res.IsValid).ToList();
                    if (staToCheck.Any())
                    {
                        foreach (StaValidationStatus staStatus in staToCheck)
                        {
                            WriteWarning(string.Format(Resources.StaResolutionFailure, staStatus.StaUrl, staStatus.ConfigurationStaAuthorityId));
                            WriteObject(staStatus);
                        }
                    }
                    // Outside -WhatIf, any unresolved STA aborts the run before the roaming
                    // service is touched. The message joins the failing urls with commas, so two
                    // failures give "urlA,urlB".
                    if (!WhatIf && staToCheck.Any())
                        throw new Exception(string.Format(Resources.StaConfigurationLookupError, staToCheck.Select(sta => sta.StaUrl).ToArrayString(",")));

                    #endregion

                    // First throws if no root features are returned; a feature that is not a
                    // RoamingService becomes null and is reported as not found.
                    var roamingService = FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(this.FrameworkManagement.GetDefaultIISSiteID())).First() as RoamingService;
                    if (roamingService == null) throw new Exception(Resources.RoamingServiceNotFoundError);

                    // Import the changes
                    List<DocumentValidation> importStepMessages = configurationImport.Import(cacheConfigurationDocument, roamingService, RoamingGatewaysToOverwrite != null ? RoamingGatewaysToOverwrite.ToList() : null,
                        WhatIf, CreateNew.ToBool());

                    // Each import-step message is surfaced twice: once as a warning for the
                    // console and once as a DocumentValidation object for scripts.
                    foreach (var message in importStepMessages)
                    {
                        WriteWarning(message.Message);
                        WriteObject(message);
                    }

                    // Under -WhatIf, Import ran with its WhatIf flag set, so the cluster step is
                    // skipped.
                    if (WhatIf) return;

                    // If propagating the changes load the clusterManagement class to avoid reloading the various structures inside.
                    ClusterManagement clusterManagement = FrameworkManagement.GetConfigBasedFeature(new ClusterManagementFactory(FrameworkManagement.GetSites().Select(site => site.HostbaseUrl).ToArray())) as ClusterManagement;

                    // With -PropagateChanges, the replication service on localhost pushes the
                    // updated configuration to the other cluster members.
                    if (PropagateChanges && !WhatIf)
                    {
                        var rsmLocalPublish = new ConfigurationReplicationServiceManagement("localhost");
                        rsmLocalPublish.UpdateCluster();
                    }
                    else
                    {
                        // Without propagation, a cluster with more than one member triggers a
                        // warning; a single server or a missing cluster feature gives no warning.
                        if (clusterManagement != null && clusterManagement.ClusterMembers.Count > 1)
                            WriteWarning(Resources.ChangesMustBePropagated);
                    }
                }
                catch (Exception e)
                {
                    // Validation errors, STA failures and import exceptions all end here. Each is
                    // logged, traced in full and written as a non-terminating error whose id is
                    // the exception type name, so later piped documents are still processed.
                    LogException(e, 6, 2859, false);
                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                    WriteError(new ErrorRecord(new System.Exception(string.Format(Resources.NetScalerConfigImportFailure, e.Message)), e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
