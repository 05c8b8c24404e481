namespace com.obrotro.authentication {

	/// <summary>
	/// A user's account as a server knows it: the account name, the authority (domain) that holds
	/// it and the kind of that authority.
	/// </summary>
	public class AccountIdentity {

		/// <summary>The authority is a Windows (NT) domain.</summary>
		public const string TYPE_NT = "NT";

		private readonly string account;
		private readonly string authority;
		private readonly string authorityType;

		public AccountIdentity(string account, string authority, string authorityType) {
			this.account = account;
			this.authority = authority;
			this.authorityType = authorityType;
		}

		public string getAccount() {
			return account;
		}

		public string getAuthority() {
			return authority;
		}

		/// <summary>The account, or the given value when there is none.</summary>
		public string getAccount(string defaultValue) {
			return account ?? defaultValue;
		}

		/// <summary>The authority, or the given value when there is none.</summary>
		public string getAuthority(string defaultValue) {
			return authority ?? defaultValue;
		}

		public string getAuthorityType() {
			return authorityType;
		}
	}
}
