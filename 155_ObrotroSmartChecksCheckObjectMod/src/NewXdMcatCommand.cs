/*
 * PowerShell cmdlet New-XdMcat constructs an XdMcat from the mandatory Id, copies Name, XdSiteId,
 * XdSiteConfigId and XdSiteBrokerId onto it, and writes it to the pipeline. Any exception becomes
 * a terminating InvalidOperation error with id "1".
 */
using System;
using System.Management.Automation;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet("New", "XdMcat")]
    [OutputType(typeof(XdMcat))]
    public class NewXdMcatCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public Guid Id { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public string Name { get; set; }

        [Parameter(Position = 2, Mandatory = false)]
        public Guid XdSiteId { get; set; }

        [Parameter(Position = 3, Mandatory = false)]
        public Guid XdSiteConfigId { get; set; }

        [Parameter(Position = 4, Mandatory = false)]
        public Guid XdSiteBrokerId { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var mcat = new XdMcat(Id);
                // Optional parameters are copied even when unbound, so Name may be null and the
                // Guids may be Guid.Empty. Any rejection of those values surfaces through the
                // catch below.
                mcat.Name = Name;
                mcat.XdSiteId = XdSiteId;
                mcat.XdSiteConfigId = XdSiteConfigId;
                mcat.XdSiteBrokerId = XdSiteBrokerId;

                WriteObject(mcat);
            }
            catch (Exception e)
            {
                var errorRecord = new ErrorRecord(e, 1.ToString(), ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);
            }
        }
    }
}
