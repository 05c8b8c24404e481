namespace com.obrotro.xml.rt.enumeration.impl
{
    /// <summary>
    /// Interface for define XArray
    /// </summary>
    public interface XArray
    {
        /// <summary>
        /// Returns the element at the specified position in array
        /// </summary>
        /// <param name="index">specified position in array</param>
        /// <returns>The element at the specified position in array.</returns>
        XmlElement elementAt(int index);

        /// <summary>
        /// Gets the number of elements in array.
        /// </summary>
        int getLength();
    }
}
