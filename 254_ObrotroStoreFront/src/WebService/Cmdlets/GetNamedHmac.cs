/*
 * Returns the key of a named HMAC entry from a StoreFront web service as a string on the pipeline.
 * It searches the service's HMAC list for the first entry whose name matches Name exactly, and
 * writes its key. When no entry matches, or anything else fails, the exception is logged and
 * written as a non-terminating error, so later pipeline input is still processed.
 */
namespace Obrotro.StoreFront.WebService.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    ///     Provides an HMAC key.
    /// </summary>
    [CmdletDescription("Get a named HMAC key from a web service.", "Get a named HMAC key from a web service.")]
    [CmdletExample(ExampleName = "Get the HMAC key named 'logoffTicket' from the specified Store service.", ExampleCommand = @"$store = $store = Get-STFStoreService -VirtualPath '/Obrotro/Store'
Get-STFHmacKey -WebService $store -Name 'logoffTicket'", ExampleRemarks = "Get the HMAC key named 'logoffTicket' from the specified Store service.", ExampleOutput = "6UA064hC8Dx/5/s0irY3Vc+tYUh2d6TqPMjC4Qy1NTtCwusyA39mXJTXXPuLaLI7x2wDhFDrsk0rqSqzjlV5Pw==")]
    [Cmdlet(VerbsCommon.Get, "STFHmacKey", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(string))]
    public class GetNamedHmac : SDKCmdletBase
    {
        private const string Noun = "HmacKey";

        #region Parameters

        /// <summary>
        ///     Gets or sets web service.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Web Service to get the HMAC key from.")]
        [ValidateNotNull]
        public Obrotro.StoreFront.Model.StoreFrontWebService WebService { get; set; }

        /// <summary>
        ///     Gets or sets the name of the HMAC key.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The name of the HMAC key.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        #endregion

        /// <summary>
        ///     Primary execution for this cmdlet
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The match is ordinal and case-sensitive: a key named "logoffTicket" is not found
                // when Name is "LogoffTicket". Only the first match is used if names repeat.
                Model.Common.Hmac hmac = this.WebService.Hmacs.FirstOrDefault(h => h.Name.Equals(this.Name, StringComparison.Ordinal));

                if (hmac == null)
                {
                    // Thrown here so the missing-key case goes through the same logging and error
                    // path as any other failure.
                    throw new Exception(string.Format("HMAC: {0} not found.", this.Name));
                }

                this.WriteObject(hmac.Key);
            }
            catch (Exception ex)
            {
                // The numeric arguments are passed through unchanged; false marks the entry as an
                // error rather than a warning.
                this.LogException(ex, 20, 2852, false);
                // WriteError reports the failure without stopping the cmdlet, unlike a terminating
                // error.
                this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
