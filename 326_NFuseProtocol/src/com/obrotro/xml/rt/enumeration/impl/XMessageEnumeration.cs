/*
 * Enumerates a message's fields in descriptor order, turning each into the XmlElement subclass
 * that fits its FieldType and reading the value through the message's typed getters.
 * hasMoreElements prefetches the next element into nextElement and haveElement, and getNextElement
 * consumes it, so callers can mix the two without skipping fields. For a TDomain this yields an
 * XStringElement for type, then one for Domain, and then reports no more.
 */
namespace com.obrotro.xml.rt.enumeration.impl
{
    public class XMessageEnumeration : XmlEnumeration
    {
        private readonly XmlMessage xmlMessage;
        private readonly FieldDescriptor[] fields;
        private int index;
        private XmlElement nextElement;
        private bool haveElement;


        public XMessageEnumeration(XmlMessage message)
        {
            xmlMessage = message;
            // A null message gives no fields, so the enumeration is finished from the start and
            // getNextElement throws at once.
            fields = message != null ? message.Fields : new FieldDescriptor[0];
            index = 0;
        }

        public bool hasMoreElements()
        {
            if (!haveElement && !isEnumerationFinished())
            {
                nextElement = tryGetNextElement();
                haveElement = nextElement != null;
            }

            return haveElement;

        }

        public XmlElement getNextElement()
        {
            if (!haveElement && !isEnumerationFinished())
            {
                nextElement = tryGetNextElement();
                haveElement = nextElement != null;
            }

            if (!haveElement)
            {
                throw new XmlEnumerationException("No more elements");
            }

            haveElement = false;
            return nextElement;
        }

        private bool isEnumerationFinished()
        {
            return index >= fields.Length;
        }

        private XmlElement tryGetNextElement()
        {
            XmlElement element = null;

            // Skips descriptors whose FieldType createElement doesn't handle. A field whose value
            // is null still produces an element, which then reports itself empty.
            while (element == null && !isEnumerationFinished())
            {
                element = createElement(fields[index]);
                index++;

            }

            return element;
        }

        private XmlElement createElement(FieldDescriptor field)
        {
            var tag = field.XmlTag;

            switch (field.FieldType)
            {
                case FieldType.UM_BOOL:
                    return new XBoolElement(tag, xmlMessage.getBooleanField(tag));
                case FieldType.UM_INT:
                    return new XIntElement(tag, xmlMessage.getIntField(tag));
                case FieldType.UM_ARRAY_INT:
                    return new XIntArrayElement(tag, xmlMessage.getIntArrayField(tag));
                case FieldType.UM_STRING:
                    return new XStringElement(tag, (string)xmlMessage.getObjectField(tag));
                case FieldType.UM_ARRAY_STRING:
                    return new XStringArrayElement(tag, (string[])xmlMessage.getObjectField(tag));
                case FieldType.UM_STRUCT:
                    return new XMessageElement(tag, (XmlMessage)xmlMessage.getObjectField(tag));
                case FieldType.UM_ARRAY_STRUCT:
                    return new XMessageArrayElement(tag, (XmlMessage[])xmlMessage.getObjectField(tag));
                default:
                    return null;
            }
        }

    }
}
