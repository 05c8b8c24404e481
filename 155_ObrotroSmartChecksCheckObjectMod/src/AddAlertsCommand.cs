/*
 * Provides the Add-AlertsOnTarget cmdlet, which records alerts as active on a set of targets
 * inside an existing Result. BeginProcessing checks the targets once, before any record is
 * processed. It stops the command with a terminating error if the list is null or empty, or if it
 * holds anything but a Machine, XdMcat or XdSite. ProcessRecord then passes the alerts and targets
 * to the Result's ActivateAlertsOnTarget extension, which changes the given Result in place.
 * Nothing is written to the pipeline.
 */
using System;
using System.Management.Automation;

namespace Obrotro.SmartChecks.CheckObjectModel
{

    [Cmdlet(VerbsCommon.Add, "AlertsOnTarget")]
    public class AddAlertsCommand : PSCmdlet
    {

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false)]
        public Result Result { get; set; }


        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false)]
        public Alert[] Alerts { get; set; }


        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false)]
        public Entity[] Targets { get; set; }

        protected override void
        BeginProcessing()
        {
            base.BeginProcessing();
            if (Targets == null || Targets.Length == 0)
            {
                var exception = new ArgumentException("Target argument cannot be empty");
                var errorRecord = new ErrorRecord(exception, "1", ErrorCategory.InvalidArgument, this);
                ThrowTerminatingError(errorRecord);
            }
            foreach (var target in Targets)
            {
                // The check compares exact runtime types, so a subclass of one of the three
                // allowed types is rejected too.
                if (target.GetType() != typeof(Machine) && target.GetType() != typeof(XdMcat) && target.GetType() != typeof(XdSite))
                {
                    var exception = new ArgumentException("Target argument contains element(s) of unsupported type. The only types supported for this argument are Obrotro.SmartChecks.CheckObjectModel.Machine, Obrotro.SmartChecks.CheckObjectModel.XdMcat, and Obrotro.SmartChecks.CheckObjectModel.XdSite");
                    var errorRecord = new ErrorRecord(exception, "2", ErrorCategory.InvalidArgument, this);
                    ThrowTerminatingError(errorRecord);
                }
            }
        }

        protected override void
        ProcessRecord()
        {
            try
            {
                Result.ActivateAlertsOnTarget(Alerts, Targets);
            }
            catch (Exception exception)
            {
                var errorRecord = new ErrorRecord(exception, "1", ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);
            }
        }
    }
}
