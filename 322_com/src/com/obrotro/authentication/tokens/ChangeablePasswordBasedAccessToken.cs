using System;
using System.Runtime.Serialization;

namespace com.obrotro.authentication.tokens {

	/// <summary>
	/// A password token whose password can be replaced (after a password change) and marked as
	/// expired. After destroy the password is gone and every checked member throws.
	/// </summary>
	[Serializable]
	public abstract class ChangeablePasswordBasedAccessToken : PasswordBasedToken, ChangeableSecretToken, ISerializable {

		private string password;
		private bool passwordExpired;
		private bool destroyed;

		protected ChangeablePasswordBasedAccessToken(string password) {
			this.password = password;
		}

		protected ChangeablePasswordBasedAccessToken(SerializationInfo information, StreamingContext context) {
			password = (string)information.GetValue("password", typeof(string));
			passwordExpired = information.GetBoolean("passwordExpired");
		}

		public abstract string UserIdentity { get; }

		public abstract string ShortUserName { get; }

		public abstract AccountIdentity AccountIdentity { get; }

		public string Password {
			get {
				checkState();
				return password;
			}
		}

		public bool HasPasswordExpired {
			get {
				checkState();
				return passwordExpired;
			}
		}

		public void ExpirePassword() {
			checkState();
			passwordExpired = true;
		}

		/// <summary>
		/// A new password is not expired.
		/// </summary>
		public void setSecret(string value) {
			checkState();
			password = value;
			passwordExpired = false;
		}

		public virtual bool UsesTicketing {
			get { return false; }
		}

		public void destroy() {
			password = null;
			destroyed = true;
		}

		protected void checkState() {
			if (destroyed) {
				throw new InvalidOperationException("Method called on destroyed token");
			}
		}

		public void GetObjectData(SerializationInfo information, StreamingContext context) {
			information.AddValue("password", password);
			information.AddValue("passwordExpired", passwordExpired);
		}
	}
}
