/*
 * String-array element: null counts as empty and not a collection. Otherwise its enumeration goes
 * through XStringArray and yields one XStringElement per entry under the same tag.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    using System;

    public class XStringArrayElement : XElementDefaults
    {
        private readonly string[] value;

        public XStringArrayElement(string tag, String[] value)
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
            return new XArrayEnumeration(new XStringArray(tag, value));
        }
    }
}
