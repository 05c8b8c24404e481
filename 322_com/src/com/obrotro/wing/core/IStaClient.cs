namespace com.obrotro.wing.core {

	using com.obrotro.wing.types;
    using com.obrotro.wing.config;

    /// A thin abstraction to the STA publication service.
    public interface IStaClient {

		 /// <summary>
		 /// The STA group this client talks to.
		 /// </summary>
		 STAGroup STAGroup{get; }

		/// Fetches a ticket off the STA
		/// @param ticketData the data to request the ticket with
		/// @return the ServiceAddressTicket issued by the STA
		ServiceAddressTicket GetTicket(STATicketData ticketData);
	}
}
