/*
 * Writes feature states held by the shared controller to the PowerShell pipeline. When the bound
 * parameter set is the filter set, it looks up one state by Name and writes it; otherwise it
 * writes every state the controller holds, one object at a time. It passes false to the base
 * constructor, so no services or application pools are stopped or started around the read, and it
 * never saves the controller.
 */
namespace Obrotro.StoreFront.FeatureToggle
{
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    ///     This class contains cmdlet implementation for Get-STFFeatureState cmdlet. 
    /// </summary>
    [CmdletDescription("Gets the registered FeatureState object")]
    [CmdletExample(ExampleName = "Get FeatureState object", ExampleCommand = "Get-STFFeatureState -name feature1", ExampleRemarks = "Gets FeatureState object identified by feature1", ExampleOutput = @"Name                       IsEnabled Properties                       
----                       --------- ----------                        
Feature1                    True      {Property1, Property2}")]

    [CmdletExample(ExampleName = "Get FeatureState objects", ExampleCommand = "Get-STFFeatureState", ExampleRemarks = "Gets a list of registred FeatureState objects", ExampleOutput = @"Name                       IsEnabled Properties                       
----                       --------- ----------                        
Feature1                    True      {Property1, Property2}              
Feature2                    True      {}")]

    [CmdletRelatedCmdlets(typeof(AddFeatureState), typeof(GetFeatureStateNames), typeof(NewFeatureState), typeof(NewFeatureStateProperty), typeof(RemoveFeatureState), typeof(ClearFeatureState), typeof(ResetFeatureData), typeof(SetFeatureState))]
    [Cmdlet(VerbsCommon.Get, "STFFeatureState", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(FeatureState))]
    public class GetFeatureState : FeatureStateCommandBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GetFeatureState"/> class.
        /// Reading feature states requires no restart of services.
        /// </summary>
        public GetFeatureState() : base(false)
        {
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Name is the only parameter in this set, so binding Name selects it.
        /// </summary>
        private const string FilterParamSet = "FilterParamSet";

        private const string Noun = "FeatureState";
        
        /// <summary>
        ///     Gets or sets the FeatureState name for the getting the specific feature state 
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ParameterSetName = FilterParamSet, ValueFromPipeline = false, HelpMessage = "The unique identifier of the FeatureState object.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        #endregion Parameters

        #region Cmdlet processing

        /// <summary>
        ///     Begins the processing of the record for this cmdlet
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // The comparison is ordinal and case-sensitive against the set name. For example,
            // "Get-STFFeatureState -Name feature1" takes this branch and writes the single state
            // the controller returns for feature1.
            if (this.ParameterSetName.Equals(FilterParamSet))
            {
                FeatureState state = Controller.GetFeatureState(this.Name);
                this.WriteObject(state);
            }
            else
            {
                // Each state is passed to WriteObject separately, so two registered features
                // produce two pipeline objects rather than one list.
                Controller.FeatureStates.ForEach(this.WriteObject);
            }
        }

        #endregion
    }
}
