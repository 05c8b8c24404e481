/*
 * Accepts every XmlMessage without looking at its contents.
 */
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class XmlMessageAcceptingValidator : XmlMessageValidator
    {
        public bool isValid(XmlMessage request)
        {
            return true;
        }
    }
}
