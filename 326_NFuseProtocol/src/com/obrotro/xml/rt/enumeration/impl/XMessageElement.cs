/*
 * Element for one nested message: it is a collection when the message is present, and its
 * enumeration walks that message's fields through XMessageEnumeration.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XMessageElement : XElementDefaults
    {
        private XmlMessage value;

        public XMessageElement(string tag, XmlMessage value)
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
            return new XMessageEnumeration(value);
        }
    }
}
