using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Linq;

namespace com.obrotro.authentication.tokens {
	/**
	  * A token for Windows federated users.
	  * 
	  * @since 1.1.0
	  */
	public sealed class WindowsToken: SIDBasedToken, SupportsSidEnumeration, SupportsTicketing, SupportsIntegrated {

		/// <summary>
		/// A token starts with integrated transport and ticketing turned off until a caller sets
		/// them.
		/// </summary>
		private bool integratedTransport = false;

		private WindowsIdentity identity = null;
		private bool useTicketing = false;

		private string userSid = null;
		private string[] groupSids = null;

		/**
		 * Creates an new WindowsToken from the given Window's identity, without
		 * using tickets
		 * 
		 * @param identity the WindowsIdentity from which to gather information
		 */
		public WindowsToken(WindowsIdentity identity) : this(identity, false) {		
		}

		/**
		 * Creates an new WindowsToken from the given WIndows identity, using
		 * tickets if requested
		 * 
		 * @param identity the WindowsIdentity from which to gather information
		 * @param useTicketing whether tickets should be used for servers supporting them
		 */
		public WindowsToken(WindowsIdentity identity, bool useTicketing){

			// A null identity throws InvalidOperationException, not ArgumentNullException.
			if (identity == null){
				throw new InvalidOperationException("identity must be non-null");
			}

			this.identity = identity;
			this.useTicketing = useTicketing;

			this.UserSid = identity.User.Value;

			// Group SIDs are copied once at construction, so later changes to the identity's
			// groups are not seen.
			this.groupSids =
				identity
				.Groups
				.Select((IdentityReference ir) =>{ return ir.Value; })
				.ToArray();
		}

		public WindowsIdentity WindowsIdentity{
			get{
				checkState();

				return identity;
			}
		}

		public bool UsesTicketing {
			get{
				checkState();

				return useTicketing;
			}
			set{
				checkState();

				useTicketing = value;
			}
		}

		public string UserIdentity{
			get{
				checkState();
				
				return identity.Name;
			}
		}

		public string ShortUserName{
			get{
				checkState();
				
				string identityName = identity.Name;
				// With no backslash, IndexOf returns -1 and the whole name comes back;
				// "CORP\alice" gives "alice".
				return identityName.Substring(identityName.IndexOf("\\") + 1);
			}
		}

		public string UserSid {
			get{
				checkState();

				return userSid;
			}
			set {
				checkState();

				this.userSid = value;
			}
		}

		public string[] GroupSids {
			get{
				checkState();

				return groupSids;
			}
			set {
				checkState();

				this.groupSids = value;
			}
		}

		public string ShortDomain{
			get{
				checkState();
				
				string identityName = identity.Name;
				// The name must contain a backslash: with none, IndexOf returns -1 and Substring
				// throws ArgumentOutOfRangeException.
				return identityName.Substring(0, identityName.IndexOf("\\"));
			}
		}

		public AccountIdentity AccountIdentity{
			get{
				checkState();
				
				return 
					new AccountIdentity(
						this.ShortUserName, 
						this.ShortDomain,
						com.obrotro.authentication.AccountIdentity.TYPE_NT
					);
			}
		}

		/// <summary>
		/// Calling destroy twice does nothing more; after the first call every checked member
		/// throws.
		/// </summary>
		public void destroy() {
			if (identity != null){
				identity = null;
				userSid = null;
				groupSids = null;
			}
		}
		
		private void checkState() {
			if (identity == null) {
				throw new InvalidOperationException("Method called on destroyed windows token");
			}
		}

		public bool UseIntegrated {
			get{
				checkState();

				return integratedTransport;
			}
			set{
				checkState();

				integratedTransport = value;
			}
		}
	}
}
