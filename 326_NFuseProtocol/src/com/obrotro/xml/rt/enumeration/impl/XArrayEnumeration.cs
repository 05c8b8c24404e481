/*
 * Walks an XArray by index from zero, asking elementAt for each position. getNextElement throws
 * XmlEnumerationException once the index reaches getLength, and hasMoreElements lets callers check
 * first.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XArrayEnumeration : XmlEnumeration
    {
        private int index;
        private readonly XArray xArray;

        public XArrayEnumeration(XArray xarray)
        {
            xArray = xarray;
            index = 0;
        }

        public bool hasMoreElements()
        {
            return index < xArray.getLength();
        }


        public XmlElement getNextElement()
        {
            if (!hasMoreElements())
            {
                throw new XmlEnumerationException(@"no more elements");
            }
            XmlElement result = xArray.elementAt(index);
            index++;
            return result;
        }
    }
}
