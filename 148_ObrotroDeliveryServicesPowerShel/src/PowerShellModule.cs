using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Class that provides implementation for PowerShell modules
    /// </summary>
    public class PowerShellModule : IPowerShellModuleProvider
    {
        /// <summary>
        /// Constructor the class
        /// </summary>
        /// <param name="commandRunnerFactory">Factory object for executing PS commands</param>
        protected PowerShellModule(ICommandRunnerFactory commandRunnerFactory)
        {
            // The factory must be assigned before registration, because the factory may call back
            // into this module, for example GetModulePath, which reads CommandRunnerFactory.
            CommandRunnerFactory = commandRunnerFactory;
            // This runs from the base constructor, so at registration the derived class has not
            // yet set Name or ModuleFile.
            CommandRunnerFactory.RegisterModule(this);
        }

        /// <summary>
        /// Factory object for executing PS commands
        /// </summary>
        protected ICommandRunnerFactory CommandRunnerFactory { get; set; }

        /// <summary>
        /// Name of script file for the module
        /// </summary>
        public string ModuleFile { get; protected set; }

        /// <summary>
        /// Name of the module
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Provides a path to PowerShell script specific to the module
        /// </summary>
        /// <returns>Path to module's PowerShell file</returns>
        public virtual string GetModulePath()
        {
            // A folder configured on the factory takes precedence over the assembly location.
            var folderPath = CommandRunnerFactory.Folder;
            if (string.IsNullOrEmpty(folderPath))
            {
                // The fallback is the directory of this assembly, taken from its Location.
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                folderPath = Path.GetDirectoryName(assemblyLocation);
                // GetDirectoryName returns null for a root path or a null input, and a missing
                // folder is reported as FileNotFoundException naming the assembly location.
                if (folderPath == null)
                {
                    throw new FileNotFoundException(assemblyLocation);
                }
            }

            // ModuleFile is combined as given. If it is rooted, Path.Combine returns it unchanged
            // and ignores the folder.
            return Path.Combine(folderPath, ModuleFile);
        }

        /// <summary>
        /// Executes a PowerShell command and returns results
        /// </summary>
        /// <param name="command">Command to execute</param>
        public void RunCommand(IPowerShellCommand command)
        {
            // A runner is created for every call through Create(), and reuse of runspaces is left
            // to the factory.
            var runner = CommandRunnerFactory.Create();
            runner.RunCommand(command);
        }

        /// <summary>
        /// Executes the PowerShell command passing parameters
        /// </summary>
        /// <param name="commandText">Text to invoke the command</param>
        /// <param name="parameters">Dictionary of parameters</param>
        /// <returns>List of results</returns>
        public Collection<PSObject> RunCommand([Localizable(false)] string commandText, Dictionary<string, object> parameters)
        {
            // The wrapper copies the parameters, so later changes to the caller's dictionary do
            // not affect this command.
            var command = new PowerShellCommandWithResults(commandText, parameters);
            RunCommand(command);
            // Results is null when the command produced nothing, or when its first item was null,
            // because SetResult skips extraction in those cases.
            return command.Results;
        }

        /// <summary>
        /// Executes the PowerShell command passing parameters and return the first result
        /// </summary>
        /// <param name="commandText">Text to invoke the command</param>
        /// <param name="parameters">Dictionary of parameters</param>
        /// <returns>Single result or null</returns> 
        public PSObject RunCommandSingleResult([Localizable(false)] string commandText, Dictionary<string, object> parameters)
        {
            var results = RunCommand(commandText, parameters);
            // Null is returned both when Results is null and when it is empty.
            return CollectionUtils.IsNullOrEmpty<PSObject>(results) ? null : results[0];
        }

        /// <summary>
        /// Private adapter that captures the raw result collection for the dictionary-based
        /// RunCommand overloads.
        /// </summary>
        private class PowerShellCommandWithResults : PowerShellCommandWithResultsBase
        {
            public PowerShellCommandWithResults(string commandText, Dictionary<string, object> parameters)
            {
                CommandText = commandText;
                foreach (var parameter in parameters)
                {
                    Parameters.Add(parameter.Key, parameter.Value);
                }
            }

            public Collection<PSObject> Results { get; private set; }

            /// <summary>
            /// The collection reference is stored without copying.
            /// </summary>
            protected override void ExtractResults(Collection<PSObject> results)
            {
                Results = results;
            }
        }
    }
}
