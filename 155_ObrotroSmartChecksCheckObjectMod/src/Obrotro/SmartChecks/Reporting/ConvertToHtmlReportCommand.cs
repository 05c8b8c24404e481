/*
 * PowerShell cmdlet ConvertTo-HtmlReport passes the check name, site id, target FQDN, result
 * dictionary and optional alert-condition overrides to Report.GenerateHtml. It writes the
 * resulting HTML string to the pipeline.
 */
using System;
using System.Collections;
using System.Management.Automation;


namespace Obrotro.SmartChecks.Reporting
{
    [Cmdlet("ConvertTo", "HtmlReport")]
    [OutputType(typeof(string))]
    public class ConvertToHtmlReportCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string CheckName { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        public Guid XdSiteId { get; set; }

        [Parameter(Position = 2, Mandatory = true)]
        public string XdTargetFqdn { get; set; }

        [Parameter(Position = 3, Mandatory = true)]
        public IDictionary Result { get; set; }

        [Parameter(Position = 4, Mandatory = false)]
        public IDictionary AlertConditions { get; set;  }

        protected override void ProcessRecord()
        {
            try
            {
                // Failures while building or transforming the report become a terminating
                // InvalidOperation error with id "1". Examples are a missing or malformed "alerts"
                // entry, or an activateAlerts root that has no matching "refs" sequence.
                WriteObject(Report.GenerateHtml(CheckName, XdSiteId, XdTargetFqdn, Result, AlertConditions));
            }
            catch (Exception e)
            {
                var errorRecord = new ErrorRecord(e, 1.ToString(), ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);
            }
        }
    }
}
