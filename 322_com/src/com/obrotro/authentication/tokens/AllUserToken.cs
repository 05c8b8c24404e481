namespace com.obrotro.authentication.tokens {
	/// <summary>
	/// Stands for every user rather than one: requests made with it (such as the farm's full
	/// application list) carry no credentials.
	/// </summary>
	public sealed class AllUserToken : AccessToken {
		public string UserIdentity {
			get { return ""; }
		}

		public string ShortUserName {
			get { return ""; }
		}

		public AccountIdentity AccountIdentity {
			get { return null; }
		}

		/// <summary>Holds nothing sensitive, so there is nothing to remove.</summary>
		public void destroy() {
		}
	}
}
