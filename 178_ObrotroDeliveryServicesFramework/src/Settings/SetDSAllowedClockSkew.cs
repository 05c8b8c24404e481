namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Settings
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Settings;

    /// <summary>
    /// Sets the Allowed clock skew, to be used when checking the validity (time wise) of cached objects such as tokens.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetDSAllowedClockSkew : DSCmdletBase
    {
        /// <summary>
        /// The noun
        /// </summary>
        public const string Noun = "DSAllowedClockSkew";

        /// <summary>
        /// Gets or sets the allowed clock skew.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public TimeSpan Skew { get; set; }

        /// <summary>
        /// Stores the allowed clock skew.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Skew accepts pipeline input, so each piped TimeSpan overwrites the previous one
                // and the last value wins.
                ClockSkew.Allowed = this.Skew;
            }
            catch (Exception ex)
            {
                // The trace reads "Set-DSAllowedClockSkew: " followed by the exception. On failure
                // the error is reported, and the caller cannot assume the value was stored.
                TraceLine("{0}-{1}: {2}", VerbsCommon.Set, Noun, ex);

                // error output
                this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
