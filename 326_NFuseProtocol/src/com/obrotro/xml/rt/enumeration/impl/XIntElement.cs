/*
 * Element carrying one int under a tag; it reports itself as an int and, being a value type, is
 * never empty.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XIntElement : XElementDefaults
    {
        private readonly int value;

        public XIntElement(string tag, int value)
        : base(tag)
        {
            this.value = value;
        }

        public override bool isInt()
        {
            return true;
        }

        public override int intValue()
        {
            return value;
        }

        public override bool isEmpty()
        {
            return false;
        }
    }
}
