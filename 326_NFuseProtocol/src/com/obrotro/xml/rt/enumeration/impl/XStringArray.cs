/*
 * Presents a string array as XmlElements, wrapping each entry in a new XStringElement under the
 * shared tag; a null array behaves as empty.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    using System;

    public class XStringArray : XArray
    {
        private readonly string tag;
        private readonly String[] arr;

        public XStringArray(string tag, String[] array)
        {
            this.tag = tag;
            this.arr = array ?? new string[0];
        }

        public int getLength()
        {
            return arr.Length;
        }

        public XmlElement elementAt(int index)
        {
            return new XStringElement(tag, arr[index]);
        }
    }
}
