/*
 * Reports whether an account has access to an HTTP URL prefix by writing the result of
 * HttpUtils.QueryAccessToUrlPrexfix for the given prefix and account. The tracer is labelled with
 * the verb and noun, giving "Get_DSIsUrlPrefixAccessSet". Failures are traced with the same pair
 * and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Http;

    [Cmdlet(VerbsCommon.Get, "DSIsUrlPrefixAccessSet", ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSIsUrlPrefixAcccessSet : DSCmdletBase
    {
        public const string Noun = "DSIsUrlPrefixAccessSet";

        /// <summary>
        /// Both UrlPrefix and AccountName are mandatory and must be non-empty before the query
        /// runs.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string UrlPrefix { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        protected override void ProcessRecord()
        {
            string message = string.Format("{0}_{1}", VerbsCommon.Get, Noun);
            using (this.CreateCmdletTracer(message))
            {
                try
                {
                   // The query result is written exactly as it is returned; the cmdlet does not
                   // interpret it.
                   this.WriteObject(HttpUtils.QueryAccessToUrlPrexfix(this.UrlPrefix, this.AccountName));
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
