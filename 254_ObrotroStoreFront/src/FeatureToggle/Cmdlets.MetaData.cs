/*
 * PowerShell cmdlets that list, build, reload, remove, clear and replace feature toggle states
 * held by the Controller inherited from FeatureStateCommandBase. New-STFFeatureState and
 * New-STFFeatureStateProperty only build objects and write them to the pipeline, for use with
 * other cmdlets such as Set-STFFeatureState. Set, Remove and Clear change the controller and then
 * call SaveController. Each constructor passes a flag to the base: true for exactly those three
 * saving cmdlets, and false for the rest. Reset-STFFeatureData only calls Controller.Reload.
 */
namespace Obrotro.StoreFront.FeatureToggle {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    [CmdletDescription("Gets a list of names of all the registered FeatureState objects")]
    [CmdletExample(
        ExampleName = "Get FeatureState names",
        ExampleCommand = "Get-STFFeatureStateNames",
        ExampleRemarks = "Gets the names of registred FeatureState objects",
        ExampleOutput = "feature1")]
    [CmdletRelatedCmdlets(typeof (AddFeatureState),
        typeof (GetFeatureState), typeof (NewFeatureState), typeof (NewFeatureStateProperty), typeof (RemoveFeatureState),
        typeof (ClearFeatureState), typeof (ResetFeatureData), typeof (SetFeatureState))]
    [Cmdlet(VerbsCommon.Get, "STFFeatureStateNames", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(string))]
    public class GetFeatureStateNames : FeatureStateCommandBase {
        private const string Noun = "FeatureStateNames";

        /// <summary>
        /// Passes false, like the other cmdlets that never call SaveController.
        /// </summary>
        public GetFeatureStateNames() : base(false) {
        }

        protected override void ProcessRecordInternal() {
            // When the controller's states are null or empty, an empty list stands in so ForEach
            // has something to enumerate. Otherwise names are projected lazily, so states "a" and
            // "b" produce "a" then "b" in controller order.
            IEnumerable<string> names = Controller.FeatureStates.IsNullOrEmpty()
                ? new List<string>()
                : Controller.FeatureStates.Select((FeatureState state) => state.Name);
            // Each name goes to the pipeline as a separate string, not as one collection.
            names.ForEach(WriteObject);
        }
    }

    [CmdletDescription("Creates and returns a new FeatureState object")]
    [CmdletExample(
        ExampleRemarks = "Creates a new FeatureState object with properties and status set to enabled",
        ExampleCommand = "New-STFFeatureState -Name feature1 -IsEnabled $true -Properties @{'Property1' = 'Property1Value';'Property2' = 'Property2Value'}",
        ExampleName = "Creates a new FeatureState object",
        ExampleOutput =
            "Name                       IsEnabled Properties               \r\n----                       --------- ----------                \r\nsomething                  True      {Property1, Property2}")]
    [CmdletExample(
        ExampleRemarks = "Creates a new FeatureState object without properties and status set to enabled",
        ExampleCommand = "New-STFFeatureState -Name feature1 -IsEnabled $true",
        ExampleName = "Creates a new FeatureState object",
        ExampleOutput = "Name                       IsEnabled Properties               \r\n----                       --------- ----------                \r\nsomething                  True      {}"
        )]
    [CmdletExample(
        ExampleRemarks = "Creates a new FeatureState object without properties and status set to disabled",
        ExampleCommand = "New-STFFeatureState -Name feature1",
        ExampleName = "Creates a new FeatureState object",
        ExampleOutput = "Name                       IsEnabled Properties               \r\n----                       --------- ----------                \r\nsomething                  False     {}"
        )]
    [CmdletRelatedCmdlets(typeof (AddFeatureState),
        typeof (GetFeatureState), typeof (GetFeatureStateNames), typeof (NewFeatureStateProperty),
        typeof (RemoveFeatureState), typeof (ClearFeatureState), typeof (ResetFeatureData), typeof (SetFeatureState))]
    [Cmdlet(VerbsCommon.New, "STFFeatureState", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof (FeatureState))]
    public class NewFeatureState : FeatureStateCommandBase {
        private const string Noun = "FeatureState";

        public NewFeatureState() : base(false) {
        }

        // ValidateNotNullOrEmpty makes PowerShell reject null or "" while binding, before
        // ProcessRecordInternal runs.
        [Parameter(
            Position = 0,
            Mandatory = true,
            ValueFromPipeline = false,
            HelpMessage = "The unique identifier of the FeatureState object.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        // A plain bool, so leaving the switch out gives false, as the third help example shows.
        [Parameter(
            Position = 1,
            Mandatory = false,
            ValueFromPipeline = false,
            HelpMessage = "Flag indicating whether the FeatureState is toggled on or off")]
        public bool IsEnabled { get; set; }

        // Keys and values of this table are later cast to string.
        [Parameter(
            Position = 2,
            Mandatory = false,
            ValueFromPipeline = false,
            HelpMessage = "A list of key value pairs representing properties of the FeatureState object")]
        public Hashtable Properties { get; set; }

        protected override void ProcessRecordInternal() {
            // The new object is only written to the pipeline; it is not added to Controller and
            // nothing is saved.
            var featureState = new FeatureState(Name, false) {IsEnabled = IsEnabled};

            // The presence check keeps an omitted Properties parameter, which leaves the property
            // null, from being enumerated.
            if (ParameterIsPresent("Properties")) {
                // OfType turns the non-generic Hashtable enumeration into typed entries; Hashtable
                // order is not insertion order, so properties may be added in any order.
                foreach (DictionaryEntry property in Properties.OfType<DictionaryEntry>()) {
                    // The string casts throw InvalidCastException for entries that are not
                    // strings, so @{'A' = 1} fails on the value.
                    featureState.Properties.Add(new FeatureStateProperty {Name = (string) property.Key, Value = (string) property.Value});
                }
            }
            WriteObject(featureState);
        }
    }

    [CmdletDescription("Creates and returns a new FeatureStateProperty object")]
    [CmdletExample(
        ExampleRemarks = "Creates a new FeatureStateProperty object",
        ExampleCommand = "New-STFFeatureStateProperty -Properties @{'Property1' = 'Property1Value';'Property2' = 'Property2Value'}",
        ExampleName = "Creates a new FeatureStateProperty object",
        ExampleOutput =
            "Name                       Value              \r\n----                       ------               \r\nProperty1                  Property1Value       \r\nProperty2                  Property2Value")]
    [CmdletRelatedCmdlets(typeof (AddFeatureState), typeof (GetFeatureState), typeof (GetFeatureStateNames),
        typeof (NewFeatureState), typeof (RemoveFeatureState),
        typeof (ClearFeatureState), typeof (ResetFeatureData), typeof (SetFeatureState))]
    [Cmdlet(VerbsCommon.New, "STFFeatureStateProperty", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof (FeatureStateProperty))]
    public class NewFeatureStateProperty : FeatureStateCommandBase {
        private const string Noun = "FeatureStateProperty";

        public NewFeatureStateProperty() : base(false) {
        }

        /// <summary>
        /// Mandatory, but with no emptiness check, so an empty hashtable writes no objects.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "A list of key value pairs")]
        public Hashtable Properties { get; set; }

        protected override void ProcessRecordInternal() {
            // Each entry becomes one property object, cast the same way as in New-STFFeatureState.
            // The list is built in full before anything is written, so a bad cast stops the
            // command before any output.
            List<FeatureStateProperty> properties =
                Properties.OfType<DictionaryEntry>()
                    .Select((property) => new FeatureStateProperty {Name = (string) property.Key, Value = (string) property.Value})
                    .ToList();
            // Each property is written separately, so @{'P1'='V1';'P2'='V2'} gives two objects.
            properties.ForEach(WriteObject);
        }
    }

    [CmdletDescription("Reloads the FeatureData from the file.")]
    [CmdletExample(
        ExampleName = "Reloads FeatureState data from the file",
        ExampleCommand = "Reset-STFFeatureData",
        ExampleRemarks = "reloads the FeatureState objects from the file.")]
    [CmdletRelatedCmdlets(typeof (AddFeatureState),
        typeof (GetFeatureState), typeof (GetFeatureStateNames), typeof (NewFeatureState), typeof (NewFeatureStateProperty),
        typeof (RemoveFeatureState), typeof (ClearFeatureState), typeof (SetFeatureState))]
    [Cmdlet(VerbsCommon.Reset, "STFFeatureData", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    public class ResetFeatureData : FeatureStateCommandBase {
        private const string Noun = "FeatureData";

        public ResetFeatureData() : base(false) {
        }

        protected override void ProcessRecordInternal() {
            // No SaveController follows; the help text describes this as reloading the data from
            // the file.
            Controller.Reload();
        }
    }

    [CmdletDescription("Removes the FeatureState object")]
    [CmdletExample(
        ExampleName = "Removes the FeatureState object",
        ExampleCommand = "Remove-STFFeatureState -Name feature1",
        ExampleRemarks = "Removes the FeatureState object registered as feature1")]
    [CmdletRelatedCmdlets(typeof (AddFeatureState),
        typeof (GetFeatureState), typeof (GetFeatureStateNames), typeof (NewFeatureState), typeof (NewFeatureStateProperty),
        typeof (ClearFeatureState), typeof (ResetFeatureData), typeof (SetFeatureState))]
    [Cmdlet(VerbsCommon.Remove, "STFFeatureState", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    public class RemoveFeatureState : FeatureStateCommandBase {
        private const string Noun = "FeatureState";

        /// <summary>
        /// Passes true, like the other cmdlets that end by calling SaveController.
        /// </summary>
        public RemoveFeatureState() : base(true) {
        }

        [Parameter(
            Position = 0,
            Mandatory = true,
            ValueFromPipeline = false,
            HelpMessage = "The unique identifier of the FeatureState")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        protected override void ProcessRecordInternal() {
            // The state is removed before saving, so the saved data no longer contains it; saving
            // first would store the old set.
            Controller.RemoveFeatureState(Name);
            SaveController();
        }
    }

    [CmdletDescription("Clears all the registered FeatureState objects.")]
    [CmdletExample(
        ExampleName = "Clears the FeatureState objects",
        ExampleCommand = "Clear-STFFeatureStates",
        ExampleRemarks = "clears all the registered FeatureState objects")]
    [CmdletRelatedCmdlets(typeof (AddFeatureState),
        typeof (GetFeatureState), typeof (GetFeatureStateNames), typeof (NewFeatureState), typeof (NewFeatureStateProperty),
        typeof (RemoveFeatureState), typeof (ResetFeatureData), typeof (SetFeatureState))]
    [Cmdlet(VerbsCommon.Clear, "STFFeatureStates", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    public class ClearFeatureState : FeatureStateCommandBase {
        private const string Noun = "FeatureStates";

        public ClearFeatureState() : base(true) {
        }

        protected override void ProcessRecordInternal() {
            // Every registered state is dropped from the controller, and the save that follows
            // stores the emptied set.
            Controller.ResetFeatureState();
            SaveController();
        }
    }

    [CmdletDescription("Sets a FeatureState Object")]
    [CmdletExample(
        ExampleName = "Set FeatureState",
        ExampleCommand = "Set-STFFeatureState -FeatureStates @(featureStateObj1,featureStateObj2)",
        ExampleRemarks = "Saves two FeatureState objects")]
    [CmdletRelatedCmdlets(typeof (AddFeatureState),
        typeof (GetFeatureState), typeof (GetFeatureStateNames), typeof (NewFeatureState), typeof (NewFeatureStateProperty),
        typeof (RemoveFeatureState), typeof (ResetFeatureData), typeof (ClearFeatureState))]
    [Cmdlet(VerbsCommon.Set, "STFFeatureState", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    public class SetFeatureState : FeatureStateCommandBase {
        private const string Noun = "FeatureState";

        public SetFeatureState() : base(true) {
        }

        /// <summary>
        /// ValidateNotNullOrEmpty rejects a null or zero-length array during binding.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            ValueFromPipeline = false,
            HelpMessage = "A list of FeatureState objects")]
        [ValidateNotNullOrEmpty]
        public FeatureState[] FeatureStates { get; set; }

        protected override void ProcessRecordInternal() {
            // The whole array goes to the controller in one call, and the result is saved
            // afterwards.
            Controller.SetFeatureState(FeatureStates);
            SaveController();
        }
    }
}
