using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes parameters to be used in a Patch data operation.
    /// </summary>
    public class PatchParams : PatchParamsBase
    {
        /// <summary>
        /// Creates an instance of <see cref="PatchParams"/>.
        /// </summary>
        public PatchParams() : base()
        {
        }
        /// <summary>
        /// If set to true, set operations will return the document only as JSON string.
        /// If set to false, set operations will return other document properties (like Name, Created) along with 
        /// the Data property.
        /// </summary>
        public new bool JsonPrint
        {
            // Derived from OutputFormat: true only when it is PartialMetadata.
            get { return this.OutputFormat == HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata; }
            // This hides the base member with new, so the base-typed reference sees a different
            // member.
            set
            {
                // Assigning false is ignored; to reset, set OutputFormat directly.
                if (value)
                {
                    this.OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata;
                }
            }
        }
        /// <summary>
        /// Describes the output format of a PATCH operation. Default is HierarchicalKeyMultiValueKeyOutputFormat.Full
        /// </summary>
        public HierarchicalKeyMultiValueKeyOutputFormat OutputFormat { get; set; }
    }
    /// <summary>
    /// Base class for the PATCH parameters.
    /// </summary>
    public class PatchParamsBase
    { 
        /// <summary>
        /// Controls the behaviour of how the JSON value and Data Store value of JTokenType.Array types are merged.
        /// By default a new JSON array is unioned values with the Data Store value.
        /// Setting this value to 'Concat' complaint Data Store will concatenate the values of both the arrays.
        /// </summary>
        public MergeArrayHandling ArrayHandling { get; set; }
    }
    /// <summary>
    /// Describes parameters to be used in a bulk Patch data operation.
    /// </summary>
    public class PatchParamsBulk : PatchParams
    {
        /// <summary>
        /// The key the patch data operation should happen to relative to root
        /// on which this data is being requested.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Properties that describe complex bulk operations on the Data Store.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifierContainsTypeName", MessageId = "value", Justification = "Not Applicable")]
        public PatchValueAndConditionsParams ValuesAndConditions { get; set; }
    }
    /// <summary>
    /// Describes bulk operation parameters and their conditions.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifierContainsTypeName", MessageId = "value", Justification = "Not Applicable")]
    public class PatchValueAndConditionsParams
    {
        /// <summary>
        /// Values that need to patched with existing mult values.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Not Applicable")]
        public JToken Values { get; set; }
        /// <summary>
        /// Conditions, if the values need to be evaluated before updation.
        /// </summary>
        /// <example>
        ///     string userA = 
        ///                     @"{ 'FirstName' : 'Jenny', 'LastName' : 'Smith', 'MyKey': {'SubKey':  {'Value1': 'a', 'Value2': ['one']}},  'EmployeeNumber': 100 }";
        ///
        ///     string condition1 = @"LastName == 'Smith'";  // returns true
        ///     string condition2 = @"LastName == 'Smith' && FirstName == 'Jenny'"; // returns true
        ///     string condition3 = @"LastName == 'Smith' && FirstName == 'Jane'"; // returns false
        ///
        ///     string condition5 = @"EmployeeNumber > 10"; // returns true
        ///     string condition6 = @"EmployeeNumber > 10 && EmployeeNumber < 99"; // returns false
        ///
        ///     string condition7 = @"MyKey.SubKey.Value1 = 'a'";
        ///     string condition8 = @"Contains(MyKey.SubKey.Value2, 'one')"; // Contains is a case insensitive string match 
        /// </example>
        public string Conditions { get; set; }
    }
}
