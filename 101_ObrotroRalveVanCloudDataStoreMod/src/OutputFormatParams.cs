namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes the output format parameters of an operation.
    /// </summary>
    public class OutputFormatParams
    {
        /// <summary>
        /// If set to true, operations will return the document only as JSON string.
        /// If set to false, operations will return other document properties (like Name, Created) along with 
        /// the Data property.
        /// </summary>
        public bool JsonPrint
        {
            // JsonPrint is a view over OutputFormat. It is true only for PartialMetadata, and both
            // Full and OnlyData read false.
            get { return OutputFormat == HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata; }
            // The setter only moves the format to PartialMetadata. Assigning false keeps the
            // current format, so a round trip of true then false does not restore Full.
            set
            {
                if (value)
                {
                    OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata;
                }
            }
        }
        /// <summary>
        /// Describes the output format of an operation. Default is HierarchicalKeyMultiValueKeyOutputFormat.Full
        /// </summary>
        public HierarchicalKeyMultiValueKeyOutputFormat OutputFormat { get; set; }
    }
}
