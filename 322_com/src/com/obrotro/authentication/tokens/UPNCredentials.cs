using System;

namespace com.obrotro.authentication.tokens {

	/// <summary>
	/// A user principal name ("user@example.com") and password. After destroy every checked
	/// member throws.
	/// </summary>
	[Serializable]
	public class UPNCredentials : ChangeablePasswordBasedAccessToken, SIDBasedToken {

		private readonly string upn;

		public UPNCredentials(string upn, string password) : base(password) {
			if (string.IsNullOrEmpty(upn)) {
				throw new ArgumentNullException("upn");
			}
			if (password == null) {
				throw new ArgumentNullException("password");
			}
			this.upn = upn;
		}

		public string UPN {
			get {
				checkState();
				return upn;
			}
		}

		public override string UserIdentity {
			get { return UPN; }
		}

		/// <summary>The part before the '@'.</summary>
		public override string ShortUserName {
			get {
				string name = UPN;
				int at = name.IndexOf('@');
				return at < 0 ? name : name.Substring(0, at);
			}
		}

		public string UserSid { get; set; }

		public string[] GroupSids { get; set; }

		/// <summary>The UPN suffix: the part after the '@', or null if there is none.</summary>
		public string FullDomain {
			get {
				string name = UPN;
				int at = name.IndexOf('@');
				return at < 0 ? null : name.Substring(at + 1);
			}
		}

		/// <summary>The first label of the UPN suffix.</summary>
		public string ShortDomain {
			get {
				string domain = FullDomain;
				int dot = domain == null ? -1 : domain.IndexOf('.');
				return dot < 0 ? domain : domain.Substring(0, dot);
			}
		}

		public override AccountIdentity AccountIdentity {
			get { return new AccountIdentity(upn, null, null); }
		}
	}
}
