namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Http;

    /// <summary>
    /// Adds an account to the DACL of an URL Prefix
    /// </summary>
    [Cmdlet(VerbsCommon.Add, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class AddDSUrlPrefixAcccess : DSCmdletBase
    {
        /// <summary>
        /// The noun
        /// </summary>
        public const string Noun = "DSUrlPrefixAccess";

        /// <summary>
        /// Gets or sets the URL Prefix.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string UrlPrefix { get; set; }

        /// <summary>
        /// Gets or sets the account name.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        /// <summary>
        /// Adds the account to the DACL.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The command name comes from Noun, not the class name, so the action is
            // "Add_DSUrlPrefixAccess".
            const string action = VerbsCommon.Add + "_" + Noun;
            using (this.CreateCmdletTracer(action))
            {
                try
                {
                    // Both values are bound from pipeline input and must be non-empty. They are
                    // passed through unchanged.
                    HttpUtils.AddAccessToUrlPrefix(this.UrlPrefix, this.AccountName);
                }
                catch (Exception ex)
                {
                    // The exception is traced, then surfaced as a non-terminating error so
                    // remaining pipeline input is still processed.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Add, Noun, ex);

                    // error output
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
