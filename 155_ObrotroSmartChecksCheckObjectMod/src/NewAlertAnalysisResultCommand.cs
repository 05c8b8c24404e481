/*
 * Provides the New-AlertAnalysisResult cmdlet, which builds a fresh Result and writes it to the
 * pipeline. BeginProcessing checks the targets once and stops with a terminating error if the list
 * is empty or contains anything but a Machine, XdMcat or XdSite. ProcessRecord then records the
 * alerts to raise as activated and the alerts to clear as deactivated, both against the same
 * targets, before emitting the Result.
 */
using System;
using System.Management.Automation;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet(VerbsCommon.New, "AlertAnalysisResult")]
    [OutputType(typeof(Result))]
    public class NewAlertAnalysisResultCommand : PSCmdlet
    {
        

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "A target to manage alerts on (Machine, XdSite, XdMCat)")]
        public Entity[] Targets { get; set; }

        /// <summary>
        /// Both alert lists are optional; if neither is given, the emitted Result holds no alerts,
        /// targets or links at all.
        /// </summary>
        [Parameter(Position = 1, ValueFromPipeline = false, HelpMessage = "One or more alerts to be raised on specified target")]
        public Alert[] AlertsToRaise { get; set; }

        [Parameter(Position = 2, ValueFromPipeline = false, HelpMessage = "One or more alerts ro be lowered on specified target")]
        public Alert[] AlertsToClear { get; set; }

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
                var result = new Result();
                if (AlertsToRaise != null && AlertsToRaise.Length != 0)
                {
                    result.ActivateAlertsOnTarget(AlertsToRaise, Targets);
                }
                // Clearing is linked separately from raising, so each set gets its own Reference,
                // and an alert given in both lists appears under both the activate and the
                // deactivate list.
                if (AlertsToClear != null && AlertsToClear.Length != 0)
                {
                    result.DeactivateAlertsOnTarget(AlertsToClear, Targets);
                }
                WriteObject(result);
            }
            catch (Exception exception)
            {
                // A failure in either step stops the command before WriteObject, so a partly
                // filled Result is not emitted.
                var errorRecord = new ErrorRecord(exception, "1", ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(errorRecord);

            }

        }
    }
}
