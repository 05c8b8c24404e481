/*
 * Binds a request body to an NFuseProtocol message. The base class reads the bytes and checks the
 * message type, and this override only does the parsing.
 */
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>
    /// A model binder that deserializes NFuseProtocol XML
    /// </summary>
    public class NFuseProtocolXmlModelBinder : WingProtocolsXmlModelBinderBase<NFuseProtocol.NFuseProtocolMarshaller>
    {
        protected override XmlMessage Marshall(byte[] convertedBody)
        {
            // Parses with a new marshaller of its own instead of the base's Marshaller property.
            NFuseProtocol.NFuseProtocolMarshaller marshaller = new NFuseProtocol.NFuseProtocolMarshaller();
            XmlMessage xmlMsg = marshaller.ParseXmlBytes(convertedBody, null);
            return xmlMsg;
        }
    }
}
