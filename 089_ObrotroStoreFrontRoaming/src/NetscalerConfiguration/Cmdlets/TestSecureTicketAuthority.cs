/*
 * Checks each STA server named by a configuration object and reports one status per STA.
 * ProcessRecord gathers the STA urls from the IStaServerData input and resolves them through
 * StaManagement using the RoamingSta helper executable. It writes each StaValidationStatus to the
 * pipeline and advances a progress bar after each one. Failed STAs produce a warning, and a valid
 * STA with no configured authority id has its detected id passed back through
 * ReplaceStaAuthorityIds. Errors are logged and reported as non-terminating error records.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using System.Linq;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Obrotro.StoreFront.Roaming.Properties;
using System.IO;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration.Cmdlets
{
    [CmdletDescription("Validate a NetScaler gateway STA configuration", "Validate a PowerShell object populated with a NetScaler gateway STA configuration.", Notes =
        "Any specified STA servers will be contacted during validation. A Secure Ticket Authority id is used to uniquely identify an STA server used for remote access.")]
    [CmdletExample(
      ExampleName = "Validate a NetScaler gateway STA configuration",
      ExampleCommand = "$netscalerConfiguration = Read-STFNetScalerConfiguration –Path C:\\NSG\\Configuration.zip\r\n" +
      "$stasToUpdate = Test-STFSecureTicketAuthority -StaConfigurationObject $netscalerConfiguration",
      ExampleRemarks = "Returns a list of STA servers with a validation status indicating success or failure including incorrect STA authorities.\r\n" +
      "The STA url provided by NetScaler may not resolve on an internal network so will need updating to a StoreFront local address.\r\n" +
      "The STA authority must match that provided in the NetScaler configuration export.",
      ExampleOutput = "\r\n\r\n" +
      "StaUrl                      : http://netscaler.company.com/scripts/ctxsta.dll\r\n" +
      "ConfigurationStaAuthorityId : STA0000\r\n" +
      "DetectedStaAuthorityId      :\r\n" +
      "ResultCode                  : Failure\r\n" +
      "IsValid                     : False\r\n\r\n" +
      "StaUrl                      : http://ralvevan.company.com/scripts/ctxsta.dll\r\n" +
      "ConfigurationStaAuthorityId : STA0000\r\n" +
      "DetectedStaAuthorityId      : STA0000\r\n" +
      "ResultCode                  : Success\r\n" +
      "IsValid                     : True"
     )]

    [CmdletExample(
      ExampleName = "Validate a NetScaler gateway STA configuration with incorrect Authority Id",
      ExampleCommand = "$netscalerConfiguration = Read-STFNetScalerConfiguration –Path C:\\NSG\\Configuration.zip\r\n" +
      "$stasToUpdate = Test-STFSecureTicketAuthority -StaConfigurationObject $netscalerConfiguration",
      ExampleRemarks = "Returns a list of STA servers with a validation status indicating success or failure including incorrect STA authorities.\r\n" +
      "The STA url provided by NetScaler may not resolve on an internal network so will need updating to a StoreFront local address.\r\n" +
      "The STA authority must match that provided in the NetScaler configuration export. The expected output in the example shows both a valid and invalid STA url location.",
      ExampleOutput = "WARNING: Cannot resolve the Sta server 'http://www.example.com/scripts/ctxsta.dll' to the authority id\r\n" +
      "'STA0000'.\r\n\r\n\r\n" +
      "StaUrl                      : http://www.example.com/scripts/ctxsta.dll\r\n" +
      "ConfigurationStaAuthorityId : STA0000\r\n" +
      "DetectedStaAuthorityId      : STACB1DA97D3546\r\n" +
      "ResultCode                  : AuthorityId Mismatch\r\n" +
      "IsValid                     : False\r\n\r\n" +
      "StaUrl                      : http://ralvevan.company.com/scripts/ctxsta.dll\r\n" +
      "ConfigurationStaAuthorityId :\r\n" +
      "DetectedStaAuthorityId      : STA578994219\r\n" +
      "ResultCode                  : Success\r\n" +
      "IsValid                     : True"
     )]
    [Cmdlet(VerbsDiagnostic.Test, "STF" + TestSecureTicketAuthority.Noun, ConfirmImpact = ConfirmImpact.None, SupportsShouldProcess = false)]
    [CmdletRelatedCmdlets(typeof(ReadNetScalerConfiguration))]
    [OutputType(typeof(StaValidationStatus))]
    public class TestSecureTicketAuthority : SDKCmdletBase
    {
        // Same noun as Update-STFSecureTicketAuthority; only the verb differs.
        public const string Noun = "SecureTicketAuthority";

        // Created anew for each record that has STAs, advanced after each status and finally
        // marked completed.
        private static ProgressRecord validationProgress;

        // Read through GetStaUrls; for valid STAs that lack an authority id, it is also passed the
        // detected id through ReplaceStaAuthorityIds.
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "A configuration object supporting validation of STA servers.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public IStaServerData StaConfigurationObject
        {
            get;
            set;
        }

        protected override string CmdletToggleName
        {
            get { return "Obrotro.StoreFront.Roaming.NetScalerConfiguration"; }
        }

        protected override void ProcessRecord()
        {
            try
            {
                List<Sta> staUrls = StaConfigurationObject.GetStaUrls();

                // If there are no required STA servers then return.
                if (staUrls.Count > 0)
                {
                    // Activity id 1, starting in the Processing state until the loop finishes.
                    validationProgress = new ProgressRecord(1, Resources.ProgressValidateSTAs, Resources.ProgressValidateSTAsDescription) { RecordType = ProgressRecordType.Processing };

                    // Path of the helper executable that DefaultRequestSta uses to contact each
                    // STA server.
                    var requestStaPath = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "PowerShellSDK\\Modules\\Obrotro.StoreFront.Roaming\\Obrotro.StoreFront.RoamingSta.exe");
                    var staManagement = new StaManagement(new DefaultRequestSta(requestStaPath));

                    // Work out what percent we update for each step of the list.
                    int percentStep = 100 / staUrls.Count;

                    // The step uses integer division: 3 STAs give 33 per step and reach 99 before
                    // the final 100. More than 100 STAs give a step of 0, so the bar stays at 0
                    // until completion.
                    validationProgress.PercentComplete = 0;
                    // Statuses are handled as ResolveStas yields them, and each is written to the
                    // pipeline whether it is valid or not.
                    foreach (StaValidationStatus status in staManagement.ResolveStas(staUrls))
                    {
                        if (!status.IsValid)
                        {
                            // An invalid status is only warned about, showing its url and
                            // configured authority id; the configuration is not changed for it.
                            WriteWarning(string.Format(Resources.StaResolutionFailure, status.StaUrl, status.ConfigurationStaAuthorityId));
                        }
                        else if (String.IsNullOrEmpty(status.ConfigurationStaAuthorityId))
                        {
                            // The detected authority id is submitted for this url only; STAs that
                            // already carry an authority id are left as they are.
                            var staResults = StaConfigurationObject.ReplaceStaAuthorityIds(new Dictionary<string, string>() {
                                    {status.StaUrl, status.DetectedStaAuthorityId}
                                }).ToList();

                            // An empty configuration was being returned for the authority. To combat this we just suggest the
                            // the detected Authority Id.
                        }

                        WriteObject(status);

                        // Update the progress
                        validationProgress.PercentComplete += percentStep;
                        // Writing after each status lets the bar follow the resolution as it
                        // proceeds.
                        WriteProgress(validationProgress);
                    }

                    // Update the progress view to be complete.
                    validationProgress.PercentComplete = 100;
                    // Setting 100 and the Completed state closes the bar, whatever the rounding of
                    // the step size left.
                    validationProgress.RecordType = ProgressRecordType.Completed;
                    WriteProgress(validationProgress);
                }
            }
            catch (System.Exception e)
            {
                // An exception stops the remaining statuses; those already written stay in the
                // pipeline, and the failure is written as a non-terminating error that wraps the
                // original message.
                LogException(e, 4, 2859, false);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(new System.Exception(string.Format(Resources.StaConfigurationLookupError, e.Message)),
                    e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
