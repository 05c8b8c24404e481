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

		public void destroy() {
			ticketValue = null;
		}
	}
}
