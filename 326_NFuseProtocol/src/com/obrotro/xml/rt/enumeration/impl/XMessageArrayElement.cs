/*
 * Element for a repeated structure field: null counts as empty. Otherwise its enumeration yields
 * one XMessageElement per entry, and each of those in turn enumerates its message's fields.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XMessageArrayElement : XElementDefaults
    {
        private readonly XmlMessage[] value;

        public XMessageArrayElement(string tag, XmlMessage[] value)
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
            return new XArrayEnumeration(new XMessageArray(tag, value));
        }
    }
}
