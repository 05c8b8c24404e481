/*
 * Element carrying one string under a tag; a null string makes it empty, and asking it for an
 * enumeration throws because it is not a collection.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XStringElement : XElementDefaults
    {
        private readonly string value;

        public XStringElement(string tag, string value)
        : base(tag)
        {
            this.value = value;
        }

        public override bool isString()
        {
            return true;
        }

        public override string stringValue()
        {
            return value;
        }

        public override bool isEmpty()
        {
            return value == null;
        }

    }
}
