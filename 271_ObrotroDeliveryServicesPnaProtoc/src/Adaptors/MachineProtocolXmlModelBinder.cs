/*
 * Binds a request body to a machine-control protocol message by parsing the bytes with the
 * marshaller the base class creates for each request.
 */
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    public class MachineProtocolXmlModelBinder : WingProtocolsXmlModelBinderBase<MachineControlProtocol.MachineControlProtocolMarshaller>
    {
        protected override XmlMessage Marshall(byte[] convertedBody)
        {
            XmlMessage xmlMsg = Marshaller.ParseXmlBytes(convertedBody, null);
            return xmlMsg;
        }
    }
}
