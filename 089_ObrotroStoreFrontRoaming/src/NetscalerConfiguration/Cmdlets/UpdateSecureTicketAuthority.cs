/*
 * Rewrites STA urls inside a configuration object, for example ones that
 * Test-STFSecureTicketAuthority found unreachable. ProcessRecord converts the StaServers hashtable
 * into a string map from old url to new url and passes it to the input object's ReplaceStaUrls. It
 * reports each result as verbose text when the url was found, or as a warning when it was not.
 * Nothing is written to the pipeline, and failures become non-terminating error records.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Roaming.Properties;
using System.Linq;

namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration.Cmdlets
{
    [CmdletDescription("Update a NetScaler gateway STA configuration", "Update a PowerShell object populated with a NetScaler gateway STA configuration. The cmdlet can be used to update invalid or uncontactable STA servers.")]
    [CmdletExample(
       ExampleName = "Update a NetScaler gateway STA configuration",
       ExampleCommand = "$netscalerConfiguration = Read-STFNetScalerConfiguration –Path C:\\NSG\\Configuration.zip\r\n" +
       "# Test cmdlet returns two invalid STA servers that cannot be resolved\r\n$results = Test-STFSecureTicketAuthority -StaConfigurationObject\r\n" +
       "# Update the invalid STA servers\r\n" + "Update-STFSecureTicketAuthority -StaConfigurationObject $netscalerConfiguration –StaServers @{ “https://invalidsta1.com” = “https://validsta1.com”, " +
       "“https://invalidsta2.com” = “https://validsta2.com” }",
       ExampleRemarks = "Updates STA server urls within the configuration object with new STA urls.\r\n" +
       "An STA url provided by NetScaler may not resolve on an internal network so will need updating to a StoreFront local address."
   )]
    [Cmdlet(VerbsData.Update, "STF" + UpdateSecureTicketAuthority.Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof(ReadNetScalerConfiguration), typeof(TestSecureTicketAuthority))]
    public class UpdateSecureTicketAuthority : SDKCmdletBase
    {
        public const string Noun = "SecureTicketAuthority";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "A configuration object supporting validation of STA servers.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public IStaServerData StaConfigurationObject
        {
            get;
            set;
        }

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "A hashtable of STA urls present in the configuration mapped to the required STA urls.")]
        [ValidateNotNullOrEmpty]
        public Hashtable StaServers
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
                // A configuration with no STA urls returns before the hashtable is read and
                // produces no output.
                List<Sta> staUrls = StaConfigurationObject.GetStaUrls();

                // If there are no required STA servers then return.
                if (staUrls.Count <= 0) return;

                // Keys and values are converted with ToString. A null value throws, and two keys
                // with the same string form make ToDictionary throw; both cases end in the catch
                // below.
                List<StaReplacementResult> staReplacements = StaConfigurationObject.ReplaceStaUrls(StaServers.Cast<DictionaryEntry>().ToDictionary(kvp => kvp.Key.ToString(), kvp => kvp.Value.ToString())).ToList();

                foreach (StaReplacementResult gw in staReplacements)
                {
                    // Exists tells whether the old url was found. A missing url only produces a
                    // warning and does not stop the other entries from being reported.
                    if (gw.Exists)
                        WriteVerbose(string.Format("Replaced STA Url: {0}", gw.Url));
                    else
                        WriteWarning(string.Format(Resources.UpdateSecureTicketAuthorityStaNotFound, gw.Url));
                }
            }
            catch (System.Exception e)
            {
                // Failures are logged, traced in full and written as a non-terminating error that
                // wraps the original message.
                LogException(e, 6, 2859, false);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(new System.Exception(string.Format(Resources.StaConfigurationUpdateError, e.Message)), e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
