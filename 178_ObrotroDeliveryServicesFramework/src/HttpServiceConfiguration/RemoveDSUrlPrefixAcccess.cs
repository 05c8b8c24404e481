/*
 * Removes an account's access to an HTTP URL prefix through HttpUtils.RemoveAccessToUrlPrefix and
 * writes nothing on success. The tracer label is built from the verb and noun, giving
 * "Remove_DSUrlPrefixAccess".
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Http;

    [Cmdlet(VerbsCommon.Remove, "DSUrlPrefixAccess", ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSUrlPrefixAcccess : DSCmdletBase
    {
        public const string Noun = "DSUrlPrefixAccess";

        /// <summary>
        /// Both UrlPrefix and AccountName must be given and non-empty, and both are passed together
        /// to the removal.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string UrlPrefix { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        protected override void ProcessRecord()
        {
            string message = string.Format("{0}_{1}", VerbsCommon.Remove, Noun);
            using (this.CreateCmdletTracer(message))
            {
                try
                {
                    HttpUtils.RemoveAccessToUrlPrefix(this.UrlPrefix, this.AccountName);
                }
                catch (Exception e)
                {
                    // A failed removal is written as a non-terminating error, so the pipeline
                    // continues with any further input.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, Noun, e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
