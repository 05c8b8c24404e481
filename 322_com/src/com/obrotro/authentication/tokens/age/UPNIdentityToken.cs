/*
 * Identity token from a single UPN string that must be non-blank and contain '@'; the short name
 * is the part before the last '@'.
 */
namespace com.obrotro.authentication.tokens.age {
	using System;

	using com.obrotro.authentication;

	public class UPNIdentityToken: AGUserIdentityToken {
		private String upn;
		public UPNIdentityToken(String upn) {
			if (upn == null ||
				upn.Trim().Length == 0 
			){
				throw new ArgumentException("UPN must be non-null and non-empty.");
			}
			
			// Only presence is checked, so "@x" passes and yields an empty short name.
			if (upn.IndexOf('@') < 0){
				throw new ArgumentException("UPNs must contain an '@' character");
			}

			this.upn = upn;
		}

		public override void destroy() {
			base.destroy();
			upn = null;	
		}

		public override AccountIdentity AccountIdentity {
			get{
				checkState();

				return new AccountIdentity(upn, null, com.obrotro.authentication.AccountIdentity.TYPE_NT);
			}
		}

		public override String ShortUserName {
			get{
				checkState();

				// For "a@b@c" this returns "a@b".
				return upn.Substring(0, upn.LastIndexOf('@'));
			}
		}

		public override String UserIdentity {
			get{
				checkState();
				
				return upn;
			}
		} 
	}
}
