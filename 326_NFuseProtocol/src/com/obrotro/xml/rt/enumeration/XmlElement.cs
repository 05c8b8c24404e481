namespace com.obrotro.xml.rt.enumeration
{
    /// <summary>
    /// Interface for define XmlElement
    /// </summary>
    public interface XmlElement
    {
        /// <summary>
        /// Indicate whether the XmlElement is empty.
        /// </summary>
        /// <returns>True if the XmlElement is empty, false otherwise.</returns>
        bool isEmpty();

        /// <summary>
        /// Indicate whether the XmlElement is A String value.
        /// </summary>
        /// <returns>True if the XmlElement is a string value, false otherwise.</returns>
        bool isString();

        /// <summary>
        /// Indicate whether the XmlElement is an integral value.
        /// </summary>
        /// <returns>True if the XmlElement is an integral value, false otherwise.</returns>
        bool isInt();

        /// <summary>
        /// Indicate whether the XmlElement is a boolean value.
        /// </summary>
        /// <returns>True if the XmlElement is a boolean value, false otherwise.</returns>
        bool isBool();

        /// <summary>
        /// Indicate whether the XmlElement is a collection.
        /// </summary>
        /// <returns>True if the XmlElement is a collection, false otherwise.</returns>
        bool isCollection();

        /// <summary>
        /// Returns the current element tag of XmlElement.
        /// </summary>
        string getTag();

        /// <summary>
        /// Returns the current element string value of XmlElement.
        /// </summary>
        string stringValue();

        /// <summary>
        /// Returns the current element integral value of XmlElement.
        /// </summary>
        /// <returns>The current integral value of XmlElement.</returns>
        int intValue();

        /// <summary>
        /// Returns the current element boolean value of XmlElement.
        /// </summary>
        /// <returns>The current boolean value of XmlElement.</returns>
        bool boolValue();

        /// <summary>
        /// Returns the enumeration that enables you to sequentially access collection.
        /// </summary>
        XmlEnumeration getEnumeration();
    }
}
