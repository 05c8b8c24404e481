// Stand-in for the setup engine's PowerShell library (Obrotro.Cxmi.PowerShell): a command built by name and
// parameters, run in an in-process PowerShell (System.Management.Automation, which Mono lacks).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.Cxmi.PowerShell
{
    public interface ICxmiPowerShell
    {
        /// <summary>Starts a command of the given name.</summary>
        ICxmiPsCommand Command(string name);
    }

    public interface ICxmiPsCommand
    {
        string Name { get; }
        IDictionary<string, object> Parameters { get; }
        /// <summary>Adds a parameter; returns the same command.</summary>
        ICxmiPsCommand With(string name, object value);
    }

    public class CxmiPowerShell : ICxmiPowerShell
    {
        public ICxmiPsCommand Command(string name)
        {
            return new CxmiPsCommand(name);
        }

        private class CxmiPsCommand : ICxmiPsCommand
        {
            public CxmiPsCommand(string name)
            {
                Name = name;
                Parameters = new Dictionary<string, object>();
            }

            public string Name { get; private set; }

            public IDictionary<string, object> Parameters { get; private set; }

            public ICxmiPsCommand With(string name, object value)
            {
                Parameters[name] = value;
                return this;
            }
        }
    }

    public static class RunPowershellScript
    {
        /// <summary>Lets this process run the product's scripts; null on success, else the error.</summary>
        public static string SetExecutionPolicy(ICxmiPowerShell powerShell)
        {
            return ExecutePsCommand(powerShell.Command("Set-ExecutionPolicy")
                .With("ExecutionPolicy", "RemoteSigned").With("Scope", "Process").With("Force", true));
        }

        /// <summary>Runs the command; null on success, else its errors.</summary>
        public static string ExecutePsCommand(ICxmiPsCommand command)
        {
            try
            {
                return Invoke(command);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        // Apart, so that a missing System.Management.Automation fails inside ExecutePsCommand's handler.
        private static string Invoke(ICxmiPsCommand command)
        {
            using (var powerShell = System.Management.Automation.PowerShell.Create())
            {
                powerShell.AddCommand(command.Name);
                foreach (var parameter in command.Parameters)
                {
                    powerShell.AddParameter(parameter.Key, parameter.Value);
                }

                powerShell.Invoke();
                return powerShell.HadErrors
                    ? string.Join(Environment.NewLine, powerShell.Streams.Error.Select(error => error.ToString()).ToArray())
                    : null;
            }
        }
    }
}
