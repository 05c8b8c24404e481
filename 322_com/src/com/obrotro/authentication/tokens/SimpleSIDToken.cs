using System;

namespace com.obrotro.authentication.tokens {

	/// <summary>
	/// A user known by name, domain and SIDs alone (no password), as a trusted front end hands
	/// it on.
	/// </summary>
	public class SimpleSIDToken : SIDBasedToken, SupportsSidEnumeration {

		public SimpleSIDToken(string userName, string domain, string userSid, string[] groupSids) {
			this.ShortUserName = userName;
			this.Domain = domain;
			this.UserSid = userSid;
			this.GroupSids = groupSids;
		}

		public string ShortUserName { get; private set; }

		public string Domain { get; private set; }

		public string UserSid { get; set; }

		public string[] GroupSids { get; set; }

		/// <summary>"DOMAIN\user", or the bare user name with no domain.</summary>
		public string UserIdentity {
			get { return string.IsNullOrEmpty(Domain) ? ShortUserName : Domain + "\\" + ShortUserName; }
		}

		public AccountIdentity AccountIdentity {
			get { return new AccountIdentity(ShortUserName, Domain, AccountIdentity.TYPE_NT); }
		}

		public void destroy() {
			UserSid = null;
			GroupSids = null;
		}
	}
}
