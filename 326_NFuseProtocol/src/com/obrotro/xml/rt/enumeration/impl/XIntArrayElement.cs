/*
 * Int-array element: null counts as empty and not a collection. Otherwise its enumeration goes
 * through XIntArray and yields one XIntElement per entry under the same tag.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XIntArrayElement : XElementDefaults
    {
        private readonly int[] value;

        public XIntArrayElement(string tag, int[] value)
            : base(tag)
        {
            this.value = value;
        }

        public override bool isEmpty()
        {
            return value == null;
        }

        public override bool isCollection()
        {
            return isEmpty() == false;
        }

        public override XmlEnumeration getEnumeration()
        {
            return new XArrayEnumeration(new XIntArray(tag, value));
        }
    }
}
