namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes parameters to be used in a DELETE data operation.
    /// </summary>
    public class DeleteParams : DeleteParamsBase
    {
        /// <summary>
        /// Creates an instance of <see cref="DeleteParams"/>.
        /// </summary>
        public DeleteParams() : base()
        {
        }
        /// <summary>
        /// If set to true, set operations will return the document only as JSON string.
        /// If set to false, set operations will return other document properties (like Name, Created) along with 
        /// the Data property.
        /// </summary>
        public new bool JsonPrint
        {
            // JsonPrint is derived entirely from OutputFormat and has no field of its own. It
            // reads true only when the format is PartialMetadata; OnlyData reads false.
            get { return OutputFormat == HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata; }
            // This hides the base member with new, so code that holds the object as a base type
            // sees a different property.
            set
            {
                // Setting false does nothing, so it cannot undo an earlier true. To go back to
                // Full, set OutputFormat directly.
                if (value)
                {
                    OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata;
                }
            }
        }
        /// <summary>
        /// Describes the output format of a DELETE operation. Default is HierarchicalKeyMultiValueKeyOutputFormat.Full
        /// </summary>
        public HierarchicalKeyMultiValueKeyOutputFormat OutputFormat { get; set; }
    }
    /// <summary>
    /// Describes parameters to be used in a DELETE data operation.
    /// </summary>
    public class DeleteParamsBase
    {
        /// <summary>
        /// Creates an instance of <see cref="DeleteParamsBase"/>.
        /// </summary>
        public DeleteParamsBase()
        {
            // Both flags default to false, so a delete removes individual values unless the caller
            // opts in. Recursive has no effect while DeleteEntireKey is false.
            DeleteEntireKey = false;
            Recursive = false;
        }
        /// <summary>
        /// Deletes the entire key (and its children) instead of deleting individual values.
        /// </summary>
        public bool DeleteEntireKey { get; set; }
        /// <summary>
        /// Optionally a recursive delete can be performed where all the child keys are also deleted.
        /// This party is applicable only when DeleteEntireKey is set to True.
        /// </summary>
        public bool Recursive { get; set; }
        /// <summary>
        /// An array of values on the Multi-Value key to be deleted. 
        /// If no values are specified (empty array), the entire key and children are deleted.
        /// If any value exists in the array, only these individual values are deleted.
        /// </summary>
        public string[] ValuesToDelete { get; set; }
        /// <summary>
        /// Conditions, if the values need to be evaluated before deletion.
        /// </summary>
        /// <example>
        ///  string userObject = 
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
        /// <summary>
        ///Name of the attachment associated with a key.
        /// </summary>
        public string AttachmentName { get; set; }
        /// <summary>
        /// Name of the secret associated with a key.
        /// </summary>
        public string SecretName { get; set; }
        /// <summary>
        /// Specifies the scope of the DELETE operation. 
        /// Default is HierarchicalKeyMultiValueKeyOperationScope.Key 
        /// </summary>
        public HierarchicalKeyMultiValueKeyOperationScope OperationScope { get; set; }
    }
    /// <summary>
    /// Describes parameters to be used in a bulk DELETE data operation.
    /// </summary>
    public class DeleteParamsBulk : DeleteParamsBase
    {
        /// <summary>
        /// The key the delete data operation should happen to relative to root
        /// on which this data is being requested.
        /// </summary>
        public string Key { get; set; }
    }
}
