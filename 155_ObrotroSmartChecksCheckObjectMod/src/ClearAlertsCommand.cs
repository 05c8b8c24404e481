/*
 * Provides the Clear-AlertsOnTarget cmdlet, which records alerts as deactivated on a set of
 * targets inside an existing Result. BeginProcessing checks the target list once and ends the
 * command with a terminating error if it is empty or holds anything but a Machine, XdMcat or
 * XdSite. ProcessRecord then hands the alerts and targets to DeactivateAlertsOnTarget, which
 * updates the given Result in place; no output is written.
 */
using System;
using System.Management.Automation;

namespace Obrotro.SmartChecks.CheckObjectModel
{

    [Cmdlet(VerbsCommon.Clear, "AlertsOnTarget")]
    public class ClearAlertsCommand : PSCmdlet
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
                // Arrays implement ICollection, so the multi-target overload runs; an empty Alerts
                // array makes it add nothing.
                Result.DeactivateAlertsOnTarget(Alerts, Targets);
            }
            catch (Exception exception)
            {
                // Any failure from the Result update, whatever its type, is rewrapped as a
                // terminating InvalidOperation error with ID 1.
                var errorRecord = new ErrorRecord(exception, "1", ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);

            }
        }
    }
}
