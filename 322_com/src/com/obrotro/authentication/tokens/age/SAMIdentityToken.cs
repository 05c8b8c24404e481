/*
 * Identity token built from a user name and a domain, both required non-blank; it reports the name
 * alone as the short name, and domain and name joined by a backslash as the full identity.
 */
namespace com.obrotro.authentication.tokens.age {
	using System;

	using com.obrotro.authentication;

	public class SAMIdentityToken: AGUserIdentityToken {
		private String username;
		private String domain;

		public SAMIdentityToken(String username, String domain) {
			// Whitespace-only values count as empty, so a name of "  " is rejected here.
			if (username == null ||
				username.Trim().Length == 0 
			){
				throw new ArgumentException("Username must be present and non-empty.");
			}

			if (domain == null ||
				domain.Trim().Length == 0
			){
				throw new ArgumentException("Domain must be present and non-empty.");
			}

			this.username = username;
			this.domain = domain;
		}

		public override void destroy() {
			base.destroy();
			username = null;
			domain = null;	
		}

		public override AccountIdentity AccountIdentity {
			get{
				checkState();

				return new AccountIdentity(username, domain, com.obrotro.authentication.AccountIdentity.TYPE_NT);
			}
		}

		public override String ShortUserName {
			get{
				checkState();

				return username;
			}
		}

		public override String UserIdentity {
			get{
				checkState();

				return domain + "\\" + username;
			}
		} 
	}
}
