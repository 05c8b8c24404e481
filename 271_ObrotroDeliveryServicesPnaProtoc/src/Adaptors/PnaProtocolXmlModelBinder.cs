/*
 * Binds a request body to a PNAgent protocol message, parsing it with the base's marshaller
 * through the variant that takes no protocol wrapper.
 */
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>
    /// A model binder that deserializes PNA-protocol XML
    /// </summary>
    public class PnaProtocolXmlModelBinder : WingProtocolsXmlModelBinderBase<PNAgentProtocol.PNAgentProtocolMarshaller>
    {
        protected override XmlMessage Marshall(byte[] convertedBody)
        {
            XmlMessage xmlMsg = Marshaller.ParseXmlBytesNoProtocolWrapper(convertedBody, null);
            return xmlMsg;
        }
    }
}
