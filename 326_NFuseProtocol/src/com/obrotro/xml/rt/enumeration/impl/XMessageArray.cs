/*
 * Presents an array of messages as XmlElements, wrapping each entry in a new XMessageElement under
 * the shared tag; a null array behaves as empty.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XMessageArray : XArray
    {
        private readonly string tag;
        private readonly XmlMessage[] array;


        public XMessageArray(string tag, XmlMessage[] array)
        {
            this.tag = tag;
            this.array = array ?? new XmlMessage[0];
        }

        public int getLength()
        {
            return array.Length;
        }

        public XmlElement elementAt(int index)
        {
            return new XMessageElement(tag, array[index]);
        }
    }
}
