/*
 * Base for identity tokens that keeps the user and group SIDs and a destroyed flag; destroy clears
 * the SIDs and sets the flag, after which checkState makes every SID accessor throw.
 */
namespace com.obrotro.authentication.tokens.age {
	using System;

	public abstract class AGUserIdentityToken : SIDBasedToken, SupportsSidEnumeration {
		private string userSid = null;
		private string[] groupSids = null;

		private bool destroyed = false;

		public String[] GroupSids {
			get{
				checkState();

				return groupSids;
			}
			set {
				checkState();

				groupSids = value;
			}
		}

		public String UserSid {
			get{
				checkState();

				return userSid;
			}
			set {
				checkState();

				userSid = value;
			}
		}

			
		public abstract String UserIdentity { get; }

		public abstract String ShortUserName { get; }

		public abstract AccountIdentity AccountIdentity { get; }

		/// <summary>
		/// The overrides here call this first, then clear their own fields.
		/// </summary>
		public virtual void destroy() {
			userSid = null;
			groupSids = null;

			destroyed = true;
		}
			
		protected void checkState(){
			if (destroyed){
				throw new InvalidOperationException("Attempting to use destroyed UserIdentityToken");
			}
		}
	}
}
