/*
 * PowerShell cmdlet New-Reference builds a Reference, either from an Entity or from an existing
 * Reference, through the matching factory method and writes it to the pipeline.
 */
using System;
using System.Management.Automation;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    [Cmdlet("New", "Reference")]
    public class NewReferenceCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = "entity")]
        public Entity Entity { get; set; }

        [Parameter(Position = 0, Mandatory = true, ParameterSetName = "reference")]
        public Reference Reference { get; set; }

        protected override void ProcessRecord()
        {
            // Both parameter sets use position 0, so PowerShell picks the set from the argument's
            // type. Unlike the sibling cmdlets, this one does not wrap exceptions into an
            // ErrorRecord.
            switch (ParameterSetName)
            {
                case "entity":
                    WriteObject(Reference.CreateWithEntity(Entity));
                    break;
                case "reference":
                    WriteObject(Reference.CreateWithReference(Reference));
                    break;
                default:
                    throw new ArgumentException("Bad ParameterSet Name");
            }
        }
    }
}
