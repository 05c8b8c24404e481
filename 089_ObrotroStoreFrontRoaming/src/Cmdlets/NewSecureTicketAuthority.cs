/*
 * Builds one secure ticket authority entry in memory from a URL, a validation flag and a shared
 * secret, and writes it to the pipeline without storing it. The result can be passed to the
 * SecureTicketAuthorityObjs parameter of New-STFRoamingGateway.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    [Cmdlet(VerbsCommon.New, "STF" + NewSecureTicketAuthority.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(SecureTicketAuthorityUrl))]
    [CmdletDescription("Create a new in memory SecureTicketAuthority that can be added and used for remote access and authentication.", "Create a new SecureTicketAuthority that can be added to the a gateway object.")]
    [CmdletExample(ExampleName = "New-SecureTicketAuthority", ExampleCommand = @"$sta New-SecureTicketAuthority -StaUrl https://gateway.example -StaValidationEnabled $true -StaValidationSecret ABCDEFG", ExampleRemarks = "Add a secure ticket authority for Gateway.")]
    [CmdletRelatedCmdlets(typeof(NewRoamingGateway), typeof(SetRoamingGateway), typeof(AddRoamingGateway))]
    public class NewSecureTicketAuthority : SDKCmdletBase
    {
        public const string Noun = "SecureTicketAuthority";

        /// <summary>
        /// The defaults give an entry with validation off and an empty secret; StaUrl is mandatory,
        /// so its default is replaced by the bound value.
        /// </summary>
        public NewSecureTicketAuthority()
        {
            StaUrl = "https://sample.gatewate.com";
            StaValidationEnabled = false;
            StaValidationSecret = "";
        }

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Secure Ticket Authority Url")]
        [ValidateNotNullOrEmpty]
        public string StaUrl { get; set; }

        /// <summary>
        /// A bool rather than a switch, so it takes an explicit value such as -StaValidationEnabled
        /// $true.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The flag to enable or disable STA endpoint validation")]
        public bool StaValidationEnabled { get; set; }

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The shared secret for STA endpoint validation")]
        public string StaValidationSecret { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Turning validation on requires the secret parameter to be supplied; with
                // validation off, the empty default secret is kept and passed on.
                if (StaValidationEnabled && !ParameterIsPresent("StaValidationSecret"))
                {
                    throw new Exception("StaValidationSecret are required for endpoint validation enabled STA");
                }
                // Every call yields a new object, and the three values are passed to the
                // constructor unchanged.
                var sta = new SecureTicketAuthorityUrl(StaUrl, StaValidationEnabled, StaValidationSecret);
                WriteObject(sta);
            }
            catch (Exception e)
            {
                LogException(e, 4, 2859, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                // The failure is written as a non-terminating error, and no object is output for
                // this input.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
