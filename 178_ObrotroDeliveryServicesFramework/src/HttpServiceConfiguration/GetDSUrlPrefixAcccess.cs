/*
 * Writes the URL prefix access entries returned by HttpUtils.EnumerateAccessToUrlPrexfix and takes
 * no parameters. Failures are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Http;

    [Cmdlet(VerbsCommon.Get, "DSUrlPrefixAccess", ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSUrlPrefixAcccess : DSCmdletBase
    {
        public const string Noun = "DSUrlPrefixAccess";
        
        protected override void ProcessRecord()
        {
            string message = string.Format("{0}_{1}", VerbsCommon.Get, Noun);
            using (this.CreateCmdletTracer(message))
            {
                try
                {
                    // WriteObject is called without the enumerate flag, so the result is passed on
                    // as one object and a collection is not unrolled.
                    this.WriteObject(HttpUtils.EnumerateAccessToUrlPrexfix());
                }
                catch (Exception e)
                {
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Get, Noun, e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
