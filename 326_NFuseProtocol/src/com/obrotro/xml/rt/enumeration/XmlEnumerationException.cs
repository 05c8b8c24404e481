/*
 * Thrown by the element enumerations when getNextElement is called after the last element.
 */
namespace com.obrotro.xml.rt.enumeration
{
    using System;

    public class XmlEnumerationException : Exception
    {
        public XmlEnumerationException()
        {
        }

        public XmlEnumerationException(String message)
           : base(message)
        {
        }
    }
}
