/*
 * PowerShell cmdlet New-XdSite constructs an XdSite from an id, a configuration id and a broker
 * id, sets the optional Name, and writes it to the pipeline. Any exception is wrapped as a
 * terminating InvalidOperation error.
 */
using System;
using System.Management.Automation;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet("New", "XdSite")]
    [OutputType(typeof(XdSite))]
    public class NewXdSiteCommand : PSCmdlet
    {
        /// <summary>
        /// Set "id" requires Id and allows ConfigId and BrokerId. Set "configId" requires ConfigId
        /// and allows BrokerId. Set "brokerId" requires only BrokerId. Name names no set, so it
        /// belongs to all three.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = "id")]
        public Guid Id { get; set; }

        [Parameter(Position = 1, Mandatory = true, ParameterSetName = "configId")]
        [Parameter(Mandatory = false, ParameterSetName = "id")]
        public Guid ConfigId { get; set; }

        [Parameter(Position = 2, Mandatory = true, ParameterSetName = "brokerId")]
        [Parameter(Mandatory = false, ParameterSetName = "id")]
        [Parameter(Mandatory = false, ParameterSetName = "configId")]
        public Guid BrokerId { get; set; }

        [Parameter(Position = 3, Mandatory = false)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // All three ids are passed whichever set was chosen, so any id outside that set
                // arrives as Guid.Empty.
                var obj = new XdSite(Id, ConfigId, BrokerId);
                obj.Name = Name;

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
