/*
 * Element carrying a bool under a tag; it reports itself as a bool and is never empty, because a
 * value type always holds a value.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XBoolElement : XElementDefaults
    {
        private readonly bool value;

        public XBoolElement(string tag, bool value)
        : base(tag)
        {
            this.value = value;
        }

        public override bool isBool()
        {
            return true;
        }

        public override bool boolValue()
        {
            return value;
        }

        public override bool isEmpty()
        {
            return false;
        }

    }
}
