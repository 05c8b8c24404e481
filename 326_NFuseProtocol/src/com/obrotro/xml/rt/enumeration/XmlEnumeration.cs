namespace com.obrotro.xml.rt.enumeration
{
    /// <summary>
    /// Interface for Defines the enumeration that enables you to sequentially access collection.
    /// </summary>
    public interface XmlEnumeration
    {
        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>The next element of the collection.</returns>
        XmlElement getNextElement();

        /// <summary>
        /// Gets a value indicating whether there are more elements in the collection.
        /// </summary>
        bool hasMoreElements();
    }
}
