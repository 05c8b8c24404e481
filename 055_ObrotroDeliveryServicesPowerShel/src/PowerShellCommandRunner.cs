/*
 * Runs one IPowerShellCommand on the runspace held by a CommandRunnerFactory and hands the
 * pipeline's output back through SetResult. Each parameter is copied onto a PowerShell Command
 * object, which then runs as the only command in a new pipeline. RunCommand traces the command,
 * times the call and traces the elapsed seconds in its finally block, whether or not the call
 * succeeded. Thrown RuntimeExceptions and errors written to the pipeline's error stream both
 * become logged PowerShellExecutionExceptions. Invocations are serialized on the factory's static
 * LockObject.
 */
using System;
using System.Diagnostics;
using System.Management.Automation.Runspaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.Exceptions;
using System.Collections.Generic;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Events;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Properties;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner
{
    public class PowerShellCommandRunner : ICommandRunner
    {
        private readonly CommandRunnerFactory runnerFactory;

        public PowerShellCommandRunner(CommandRunnerFactory factory)
        {
            this.runnerFactory = factory;
        }

        public void RunCommand(IPowerShellCommand command)
        {
            // Run the PowerShell command
            var powerShellCommandTimer = new Stopwatch();

            // Building the command and adding parameters happen before the try, so a failure here
            // skips the exception conversion and the completion trace.
            var powerShellCommand = new System.Management.Automation.Runspaces.Command (command.CommandText);

            PopulateCommandParameters(command, powerShellCommand);  

        

            try
            {
                var executionDetails = new PowerShellCommandExecutionDetails() { Command=command.CommandText, Parameters=command.ParametersText };

                CmdRunnerTraceHelper.Tracer.WriteInformation(executionDetails.ToString());
                
                // The timer starts after the trace call, so the reported time covers only
                // InvokeCommand.
                powerShellCommandTimer.Start();

                InvokeCommand(command, powerShellCommand);

            }
            catch (System.Management.Automation.RuntimeException re)
            {

                CmdRunnerTraceHelper.Tracer.WriteError("Error running PowerShell Command: {0}{1}{2}{3}{4}", re, Environment.NewLine, re.ErrorRecord, Environment.NewLine, ShowPositionMessage(re));
                
                PowerShellExecutionException psException;

                // This is a case-sensitive substring test on the exception's full ToString text,
                // message and stack trace included. Any RuntimeException whose text contains that
                // phrase gets the access-denied resource message.
                if (re.ToString().Contains( "Access is denied"))
                {
                    psException=new PowerShellExecutionException(
                         string.Format(Resources.PowerShellCommandRunner_RunCommand_AccessDenied_error_occurred_running_the_command, command.CommandText, Environment.NewLine, re.ErrorRecord, Environment.NewLine, ShowPositionMessage(re)),
                         re);

                }
                else
                {
                     psException=new PowerShellExecutionException(
                        string.Format(Resources.PowerShellCommandRunner_RunCommand_An_error_occurred_running_the_command, command.CommandText, Environment.NewLine, re.ErrorRecord, Environment.NewLine, ShowPositionMessage(re)),
                        re);

                }
                
                CmdRunnerLogger.PowerShellCommandRunnerLogException(psException);
				
                // The new exception keeps the original RuntimeException as its inner exception.
                throw psException;
				
            }
            finally
            {
                powerShellCommandTimer.Stop();
                CmdRunnerTraceHelper.Tracer.WriteInformation(
                    "Completed '{0}' in {1} second(s).", command.CommandText, powerShellCommandTimer.Elapsed.TotalSeconds);
            }
        }

        private static string ShowPositionMessage(System.Management.Automation.RuntimeException ex)
        {
            // Returns an empty string when either ErrorRecord or InvocationInfo is missing, so the
            // trace and message formats still receive a value.
            if ((ex.ErrorRecord != null) && (ex.ErrorRecord.InvocationInfo != null))
            {
                return ex.ErrorRecord.InvocationInfo.PositionMessage;

            }
            else
            {
                return string.Empty;
            }
        }

        private static void PopulateCommandParameters(IPowerShellCommand command, System.Management.Automation.Runspaces.Command powerShellCommand)
        {
            foreach (KeyValuePair<string, object> commandParameter in command.Parameters)
            {
                powerShellCommand.Parameters.Add(commandParameter.Key, commandParameter.Value);
            }
        }

        private void InvokeCommand(IPowerShellCommand command, System.Management.Automation.Runspaces.Command powerShellCommand)
        {
            // Every runner whose factory shares this static lock waits here, so no two threads
            // start pipelines on a runspace at the same time.
            lock (CommandRunnerFactory.LockObject)
            {
                // A fresh pipeline is created for each command and disposed afterwards.
                using (var pipeline = this.runnerFactory.Runspace.CreatePipeline())
                {
                    pipeline.Commands.Add(powerShellCommand);
                    var results = pipeline.Invoke();
                    // Non-terminating errors do not make Invoke throw; they collect in the Error
                    // stream. Only the first one becomes the inner exception's message, and when
                    // this branch throws, the results are never passed to SetResult.
                    if (pipeline.Error != null && pipeline.Error.Count > 0)
                    {
                        var errors = pipeline.Error.ReadToEnd();

                        var psException = new PowerShellExecutionException(
                            Resources.PowerShellCommandRunner_InvokeCommand_An_error_ocured_during_running_a_PowerShell_command,
                            new Exception(errors[0].ToString()));

                        CmdRunnerLogger.PowerShellCommandRunnerLogException(psException);

                        throw psException;
                    }

                    // Reached only when the error stream is empty.
                    command.SetResult(results);
                }
            }
        }
    }
}
