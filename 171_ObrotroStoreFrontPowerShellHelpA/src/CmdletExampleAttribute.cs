/*
 * Class-level attribute holding one usage example for a cmdlet: its name, command, remarks and
 * output. AllowMultiple lets one class carry several examples.
 */
using System;

namespace Obrotro.StoreFront.PowerShellHelp.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CmdletExampleAttribute : Attribute
    {
        public string ExampleName { get; set; }
        public string ExampleCommand { get; set; }
        public string ExampleRemarks { get; set; }
        public string ExampleOutput { get; set; }

        public CmdletExampleAttribute()
        {
        }

        /// <summary>
        /// Remarks and output stay null here.
        /// </summary>
        public CmdletExampleAttribute(string exampleName, string exampleCommand)
        {
            ExampleName = exampleName;
            ExampleCommand = exampleCommand;
        }

        /// <summary>
        /// Chains to the two-argument constructor for name and command, then adds remarks and
        /// output.
        /// </summary>
        public CmdletExampleAttribute(string exampleName, string exampleCommand, string exampleRemarks, string exampleOutput) : this(exampleName, exampleCommand)
        {
            ExampleRemarks = exampleRemarks;
            ExampleOutput = exampleOutput;
        }
    }
}
