namespace com.obrotro.authentication.tokens {

	/// <summary>
	/// A logon ticket that a farm issued for a launch, standing for the user's account in place of
	/// the credentials.
	/// </summary>
	public class MPSAuthTicket : AccessToken {

		private string ticketValue;
		private readonly AccountIdentity accountIdentity;

		public MPSAuthTicket(string ticketValue, AccountIdentity accountIdentity) {
			this.ticketValue = ticketValue;
			this.accountIdentity = accountIdentity;
		}

		/// <summary>The ticket as the farm issued it.</summary>
		public string TicketValue {
			get { return ticketValue; }
		}

		public string UserIdentity {
			get { return accountIdentity == null ? null : accountIdentity.getAccount(); }
		}

		public string ShortUserName {
			get { return UserIdentity; }
		}

		public AccountIdentity AccountIdentity {
			get { return accountIdentity; }
		}

		/// <summary>The type the ticket was requested as (written to the ICA file as the logon ticket type).</summary>
		public string TicketType { get; set; }

		/// <summary>The domain written in place of the user's when autologon credentials are overlaid with the ticket.</summary>
		public string TicketDomain { get; set; }

		/// <summary>The password written in place of the user's when autologon credentials are overlaid with the ticket.</summary>
		public string TicketPassword { get; set; }

		public void destroy() {
			ticketValue = null;
		}
	}
}
