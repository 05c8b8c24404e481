/*
 * PowerShell cmdlet New-Alert builds an Alert from the mandatory id and optional data and writes
 * it to the pipeline. Any exception, such as the one raised for Guid.Empty, becomes a terminating
 * error with id "1" and category InvalidOperation.
 */
using System;
using System.Management.Automation;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet("New", "Alert")]
    [OutputType(typeof(Alert))]
    public class NewAlertCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public Guid AlrtId { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public object Data { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var obj = new Alert(AlrtId);
                obj.Data = Data;
                WriteObject(obj);
            }
            catch (Exception e)
            {
                var errorRecord = new ErrorRecord(e, 1.ToString(), ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);
            }
        }
    }
}
