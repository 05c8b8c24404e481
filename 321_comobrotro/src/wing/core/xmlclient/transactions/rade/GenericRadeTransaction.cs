/*
 * Sends a caller-built RADE message unchanged and keeps the first reply for getResponseMessage,
 * which returns null until TransactImpl succeeds.
 */
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.transactions.rade
{
    public class GenericRadeTransaction : RadeProtocolTransaction
    {
        private readonly XmlMessage radeRequest;
        private XmlMessage radeResponse;

        public GenericRadeTransaction(
            IOConfig ioConfig, 
            MPSService mpsService, 
            XmlMessage radeRequest)
            : base(ioConfig, mpsService)
        {
            this.radeRequest = radeRequest;
        }

        public XmlMessage getResponseMessage()
        {
            return radeResponse;
        }

        public override void TransactImpl()
        {
            var response = sendAndReceiveXmlMessage(radeRequest);
            // This local shadows the field, which is assigned only once the reply is known to be
            // non-null; a null first reply leaves any earlier response in place.
            var radeResponse = response[0];
            if ( radeResponse == null )
                throw new WireException("BadCharlotteSyntax");
            this.radeResponse = radeResponse;
        }
    }
}
