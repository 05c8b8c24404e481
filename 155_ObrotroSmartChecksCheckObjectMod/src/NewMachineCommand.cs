/*
 * PowerShell cmdlet New-Machine builds a Machine from the mandatory FQDN, copies XdSiteId,
 * XdSiteConfigId, XdSiteBrokerId, XdMcatId, XdDgrpId and XdRoles onto it, and writes it to the
 * pipeline.
 */
using System;
using System.Management.Automation;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet("New", "Machine")]
    [OutputType(typeof(Machine))]
    public class NewMachineCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string FQDN { get; set; }

        [Parameter(Mandatory = false)]
        public Guid XdSiteId { get; set; }

        [Parameter(Mandatory = false)]
        public Guid XdSiteConfigId { get; set; }

        [Parameter(Mandatory = false)]
        public Guid XdSiteBrokerId { get; set; }

        [Parameter(Mandatory = false)]
        public Guid XdMcatId { get; set; }

        [Parameter(Mandatory = false)]
        public Guid XdDgrpId { get; set; }
        
        [Parameter(Mandatory = false)]
        public Machine.Roles XdRoles { get; set; }
        
        protected override void ProcessRecord()
        {
            try
            {
                var m = new Machine(FQDN);
                // Every optional parameter is assigned whether or not it was bound. An omitted
                // Guid therefore arrives as Guid.Empty, and an omitted XdRoles as the enum's
                // default value.
                m.XdSiteId = XdSiteId;
                m.XdSiteConfigId = XdSiteConfigId;
                m.XdSiteBrokerId = XdSiteBrokerId;
                m.XdMcatId = XdMcatId;
                m.XdDgrpId = XdDgrpId;
                m.XdRoles = XdRoles;

                WriteObject(m);
            }
            catch (Exception e)
            {
                // The exception is wrapped with error id "1" and category InvalidOperation and
                // thrown as terminating, which stops the pipeline rather than writing a
                // non-terminating error.
                var errorRecord = new ErrorRecord(e, 1.ToString(), ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);
            }
        }
    }
}
