using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Interface implemented bye a class that checks that an XmlMessage is
    /// valid for a given application context.
    /// </summary>
    public interface XmlMessageValidator
    {
        /// <summary>
        /// Check that an XmlMessage is valid for a given application context.
        /// </summary>
        /// <param name="request">
        /// the XmlMessage to be checked
        /// </param>
        /// <returns>
        /// <code>true</code>: the xmlMessage is valid<br/>
        /// <code>false</code>: the xmlMessage is invalid
        /// </returns>
        bool isValid (XmlMessage request);
    }
}
