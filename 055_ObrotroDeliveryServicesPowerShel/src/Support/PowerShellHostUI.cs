using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Support
{
    /// <summary>
    /// The user interface of PowerShellHost. The host has no console, so what scripts write goes
    /// to the command runner's tracer, and anything that asks the user for input is not supported.
    /// </summary>
    internal class PowerShellHostUI : PSHostUserInterface
    {
        public override PSHostRawUserInterface RawUI
        {
            get { return null; }
        }

        public override string ReadLine()
        {
            throw new NotSupportedException();
        }

        public override SecureString ReadLineAsSecureString()
        {
            throw new NotSupportedException();
        }

        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions)
        {
            throw new NotSupportedException();
        }

        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
        {
            throw new NotSupportedException();
        }

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName)
        {
            throw new NotSupportedException();
        }

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(string value)
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("{0}", value);
        }

        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            Write(value);
        }

        public override void WriteLine(string value)
        {
            Write(value);
        }

        public override void WriteErrorLine(string value)
        {
            CmdRunnerTraceHelper.Tracer.WriteError("{0}", value);
        }

        public override void WriteWarningLine(string message)
        {
            CmdRunnerTraceHelper.Tracer.WriteWarning("{0}", message);
        }

        public override void WriteDebugLine(string message)
        {
            CmdRunnerTraceHelper.Tracer.WriteVerbose("{0}", message);
        }

        public override void WriteVerboseLine(string message)
        {
            CmdRunnerTraceHelper.Tracer.WriteVerbose("{0}", message);
        }

        public override void WriteProgress(long sourceId, ProgressRecord record)
        {
        }
    }
}
