namespace com.obrotro.xml.rt
{
    /// <summary>
    /// Define enumerations of FieldType for Xms.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        UM_UNKNOWN = 0,

        /// <summary>
        /// Int
        /// </summary>
        UM_INT = 1,

        /// <summary>
        /// String
        /// </summary>
        UM_STRING = 2,

        /// <summary>
        /// Boolean
        /// </summary>
        UM_BOOL = 3,

        /// <summary>
        /// Structure
        /// </summary>
        UM_STRUCT = 4,

        /// <summary>
        /// Array of Structure
        /// </summary>
        UM_ARRAY_STRUCT = 5,

        /// <summary>
        /// Array of String
        /// </summary>
        UM_ARRAY_STRING = 6,

        /// <summary>
        /// Array of Int
        /// </summary>
        UM_ARRAY_INT = 7
    }
}
