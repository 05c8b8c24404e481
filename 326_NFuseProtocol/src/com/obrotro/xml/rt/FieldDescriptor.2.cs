namespace com.obrotro.xml.rt
{
    using System;

    /// <summary>
    /// Define the meta data of a field for XMS XmlMessage derived class.
    /// </summary>
    public class FieldDescriptor
    {
        /// <summary>
        /// Create an FieldDescriptor instance.
        /// </summary>
        /// <param name="xmlTag">The xml tag of field.</param>
        /// <param name="fieldType">The type of field.</param>
        /// <param name="xmlType">The xml type of field.</param>
        internal FieldDescriptor(string xmlTag, FieldType fieldType, XmlType xmlType)
        {
            // XmlTag is both the lookup key and the name passed to setField and getObjectField, so
            // it must match those branches exactly.
            this.XmlTag = xmlTag;
            this.XmlType = xmlType;
            this.Type = fieldType;
        }

        /// <summary>
        /// Gets the xml tag of field.
        /// </summary>
        public string XmlTag { get; }

        /// <summary>
        /// Gets the type of field.
        /// </summary>
        public FieldType Type { get; }

        /// <summary>
        /// Gets the xml type of field.
        /// </summary>
        public XmlType XmlType { get; }
    }
}
