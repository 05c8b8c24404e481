namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Settings
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Settings;

    /// <summary>
    /// Gets the Allowed clock skew, to be used when checking the validity (time wise) of cached objects such as tokens.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class GetDSAllowedClockSkew : DSCmdletBase
    {
        /// <summary>
        /// The noun
        /// </summary>
        public const string Noun = "DSAllowedClockSkew";

        /// <summary>
        /// Writes the allowed clock skew.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Writes the TimeSpan value as stored in ClockSkew.Allowed.
                this.WriteObject(ClockSkew.Allowed);
            }
            catch (Exception ex)
            {
                // The trace reads "Get-DSAllowedClockSkew: " followed by the exception, so the
                // entry can be matched to the command.
                TraceLine("{0}-{1}: {2}", VerbsCommon.Get, Noun, ex);

                // error output
                this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
