namespace com.obrotro.authentication.tokens {

	/// <summary>
	/// The token of an anonymous (guest) user: no name, password or domain.
	/// </summary>
	public sealed class GuestToken : AccessToken {

		public string UserIdentity {
			get { return ""; }
		}

		public string ShortUserName {
			get { return ""; }
		}

		public AccountIdentity AccountIdentity {
			get { return new AccountIdentity("Anonymous", null, null); }
		}

		/// <summary>Holds nothing sensitive, so there is nothing to remove.</summary>
		public void destroy() {
		}
	}
}
