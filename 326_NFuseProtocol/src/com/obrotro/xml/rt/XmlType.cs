namespace com.obrotro.xml.rt
{
    /// <summary>
    /// Define enumerations of XmlType for Xms.
    /// </summary>
    public enum XmlType
    {
        /// <summary>
        /// The xml element name.
        /// </summary>
        UM_ELEMENT_NAME = 0, // Element Name
        
        /// <summary>
        /// Indicate xml is text value.
        /// </summary>
        UM_TEXT_VALUE = 1, // Between <ELEM> and </ELEM>

        /// <summary>
        /// Indicate xml is current element name.
        /// </summary>
        UM_CURRENT_ELEMENT_NAME = 2, // <Element>

        /// <summary>
        /// Indicate xml is Xml Attribute. e.g. &lt;Element attr="hello"&gt;
        /// </summary>
        UM_ATTRIBUTE = 3, // <Element Name="value">

        /// <summary>
        /// Indicate xml is the value of current element. e.g. &lt;Element attr="hello"&gt;wow&lt;/Element&gt;
        /// </summary>
        UM_CURRENT_ELEMENT_VALUE = 4 // <Element>Value</Element>
    }
}
