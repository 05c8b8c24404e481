namespace Obrotro.StoreFront.FeatureToggle
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    ///     This class contains cmdlet implementation for Add-STFFeatureState cmdlet. 
    /// </summary>
    [CmdletDescription("Adds a new FeatureState object")]
    [CmdletExample(ExampleName = "Adds a new FeatureState object ", ExampleCommand = "Add-STFFeatureState -featureState stateObject", ExampleRemarks = "Adds the specified FeatureState object")]
    [CmdletExample(ExampleName = "Adds a new FeatureState object ", ExampleCommand = "Add-STFFeatureState -Name feature1 -IsEnabled $true -Properties @{'Property1' = 'Property1Value';'Property2' = 'Property2Value'}", ExampleRemarks = "Creates and saves a new FeatureState object.")]
    [CmdletRelatedCmdlets(typeof(GetFeatureState), typeof(GetFeatureStateNames), typeof(NewFeatureState), typeof(NewFeatureStateProperty), typeof(RemoveFeatureState), typeof(ClearFeatureState), typeof(ResetFeatureData), typeof(SetFeatureState))]
    [Cmdlet(VerbsCommon.Add, "STFFeatureState", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    public class AddFeatureState : FeatureStateCommandBase
    {
        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="AddFeatureState"/> class.
        ///     Adding a feature state requires a restart of services for the change to take effect.
        /// </summary>
        public AddFeatureState() : base(true)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Base constructor argument true means every add stops dependent services and pools before
        /// the change and restarts them after it.
        /// </summary>
        private const string Noun = "FeatureState";

        #endregion

        #region Input Params;

        private const string InputObjectParamSet = "InputObject";

        /// <summary>
        ///     Gets or sets a FeatureState input object
        /// </summary>
        [Alias("InputObject")]
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = InputObjectParamSet, HelpMessage = "The FeatureState object to add")]
        [ValidateNotNull]
        public FeatureState FeatureState { get; set; }

        private const string PropertiesParamSet = "Properties";

        /// <summary>
        ///     Gets or sets the FeatureState name for the feature state to be created 
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "A unique identifier of the FeatureState object.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the feature state is Enabled for the feature identified by the name 
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Flag indicating whether the FeatureState is toggled on or off")]
        public bool IsEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the list of properties for the feature state to be created 
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "A list of key value pairs representing properties of the FeatureState object")]
        public Hashtable Properties { get; set; }

        #endregion Input Params

        #region Method Overrides

        /// <summary>
        ///     Begins the processing of the record for this cmdlet
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // Case-insensitive match picks the Name/IsEnabled/Properties path; otherwise the piped
            // FeatureState object is added as given.
            bool createFeatureState = this.ParameterSetName.Equals(PropertiesParamSet, System.StringComparison.OrdinalIgnoreCase);

            if (createFeatureState)
            {
                // Starts disabled, so omitting -IsEnabled gives a disabled state rather than one
                // taken from the bool default.
                this.FeatureState = new FeatureState(this.Name, false);
                // Checks for presence, so an explicit -IsEnabled $false is still applied.
                if (this.ParameterIsPresent("IsEnabled"))
                {
                    this.FeatureState.IsEnabled = this.IsEnabled;
                }

                // The parameter set name "Properties" is also the parameter name, so this checks
                // that -Properties was supplied.
                if (this.ParameterIsPresent(PropertiesParamSet))
                {
                    // OfType skips anything that is not a DictionaryEntry; the casts below throw
                    // if a key or value is not a string, and a null value stays null.
                    foreach (DictionaryEntry property in this.Properties.OfType<DictionaryEntry>())
                    {
                        this.FeatureState.Properties.Add(new FeatureStateProperty() { Name = (string)property.Key, Value = (string)property.Value });
                    }
                }
            }

            // The state is passed as a one-element list and then persisted; SaveController does
            // nothing if no controller was obtained.
            Controller.SetFeatureState(new List<FeatureState>() { this.FeatureState });
            this.SaveController();
        }

        #endregion
    }
}
