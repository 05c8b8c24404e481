/*
 * Requests a ticket from a ticketing service. Callers set the write-only inputs, then transact.
 * TransactImpl builds and checks the request, sends it, and reads only the first reply. A
 * successful ticket reply fills the read-only outputs and is logged. Error replies go to
 * handleResponseError, and any other reply type raises WireException. Until a successful reply
 * arrives, the outputs stay null.
 */
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.transactions.sta
{
    public class STATicketTransaction : ParsedTransaction
    {
        /// <summary>
        /// The base call passes null in the sixth position and has no separate proxy host or port.
        /// </summary>
        public STATicketTransaction(IOConfig ioconfig, string protocol, string host, int port, string path, string serviceUrl, bool validationEnabled, string validationSecret)
            : base(ioconfig, protocol, host, port, path, null, serviceUrl, validationEnabled, validationSecret)
        {
        }

        /// <summary>
        /// Both type lists must be non-null and non-empty, or BuildRequest throws InternalException
        /// before anything is sent.
        /// </summary>
        public string[] AllowedTicketTypes { private get; set; }
        public string[] AllowedAuthorityIdTypes { private get; set; }

        // xml_protocol Data. Available for backward compatibility.
        public string Data { private get; set; }
        // xml_protocol XData. Available for backward compatibility.
        public string XData { private get; set; }
        // xml_protocol TicketData. A dictionary of string values.
        public Dictionary<string, string> Values { private get; set; }
        // xml_protocol Control. Null if Control is to be omitted.
        public bool? Refreshable { private get; set; }

        /// <summary>
        /// Set only from a ticket reply without ErrorId.
        /// </summary>
        public string Ticket { get; private set; }
        public string TicketType { get; private set; }
        public string TicketVersion { get; private set; }
        public string AuthorityId { get; private set; }
        public string AuthorityType { get; private set; }

        public override void TransactImpl()
        {
            var request = BuildRequest();
            XmlMessage[] responses = sendAndReceiveXmlMessage(request);

            var response = responses[0];
            if (response is TalroTo.TResponseTicket)
            {
                var ticketResponse = (TalroTo.TResponseTicket)response;
                if (ticketResponse.ErrorId != null)
                {
                    handleResponseError(ticketResponse);
                }
                else
                {
                    // Reads Ticket and AuthorityID without null checks, so a success reply is
                    // expected to carry both elements.
                    this.Ticket = ticketResponse.Ticket.Ticket;
                    TicketType = ticketResponse.Ticket.ticketType;
                    TicketVersion = ticketResponse.TicketVersion;
                    AuthorityId = ticketResponse.AuthorityID.AuthorityID;
                    AuthorityType = ticketResponse.AuthorityID.authorityType;

                    AOLogEventSource.Tracer.StaTicketResponse(Ticket, TicketType, TicketVersion, AuthorityId, AuthorityType, ObrotroServer);
                }
            }
            else if (response is TalroTo.TResponseError)
            {
                handleResponseError(response);
            }
            else
                throw new WireException("BadCharlotteSyntax");
        }

        private TalroTo.TRequestTicket BuildRequest()
        {
            var request = new TalroTo.TRequestTicket();
            // Validation runs first, so a missing type list fails before any other field is copied
            // or any logging happens.
            if (CollectionUtils.IsNullOrEmpty(AllowedTicketTypes) || CollectionUtils.IsNullOrEmpty(AllowedAuthorityIdTypes))
                throw new InternalException(InternalException.ErrorId_InternalError);
            
            request.AllowedTicketType = AllowedTicketTypes;
            request.AllowedAuthorityIDType = AllowedAuthorityIdTypes;

            // Copy if set (non-null ref type).
            if (Data != null)
                request.Data = this.Data;
            if (XData != null)
                request.XData = this.XData;
            // Transform and copy if set.
            if (Values != null)
            {
                // Every entry is checked before any conversion, so one bad pair throws before
                // TicketData is set. Empty or whitespace keys and null values are rejected, but an
                // empty-string value is accepted.
                foreach (var kvp in Values)
                {
                    if (Strings.IsEmptyOrWhitespace(kvp.Key))
                        throw new System.ArgumentException("names not allowed to be null");
                    if (kvp.Value == null)
                        throw new System.ArgumentException("values not allowed to be null");
                }
                // Example: {"a": "1"} becomes one TValue with name "a" and Value "1"; an empty
                // dictionary yields TicketData with an empty array.
                var values = Values.Select(
                    pair => new TalroTo.TValue {name=pair.Key,Value=pair.Value}).ToArray();
                request.TicketData = new TalroTo.TTicketData { Value = values };
            }
            // Copy if set (non-null nullable struct)
            if (Refreshable != null)
                request.Control = new TalroTo.TControl {Refreshable = (bool)this.Refreshable};

            // Refreshable is the only input not passed to this trace call.
            AOLogEventSource.Tracer.StaTicketRequest(AllowedTicketTypes, AllowedAuthorityIdTypes, Data, XData, Values, ObrotroServer);
            
            return request;
        }

        protected override XmlMarshall getProtocolMarshaller()
        {
            // Builds a new marshaller on each call with the fixed arguments 1 and 0.
            return new TalroTo.TalroToMarshaller(1,
                                                               0
                );
        }
    }
}
