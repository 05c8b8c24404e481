/*
 * Enumeration with nothing in it: hasMoreElements is always false, and getNextElement always
 * throws.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XEmptyEnumeration : XmlEnumeration
    {
        public bool hasMoreElements()
        {
            return false;
        }

        public XmlElement getNextElement()
        {
            throw new XmlEnumerationException(@"no more elements");
        }
    }
}
