/*
 * Presents an int array as XmlElements, wrapping each entry in a new XIntElement under the shared
 * tag; a null array is treated as empty.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    internal class XIntArray : XArray
    {
        private readonly string tag;
        private readonly int[] array;

        public XIntArray(string tag, int[] array)
        {
            this.tag = tag;
            this.array = array ?? new int[0];
        }

        public int getLength()
        {
            return array.Length;
        }

        public XmlElement elementAt(int index)
        {
            return new XIntElement(tag, array[index]);
        }
    }
}
