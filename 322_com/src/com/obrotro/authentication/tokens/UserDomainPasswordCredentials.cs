/*
 * Holds a user name, an optional domain and a password, passing the password to the base token and
 * keeping user and domain here, where they form the qualified identity. SIDs may be set after
 * construction, and all four fields round-trip through serialization under matching string keys.
 */
using System;
using System.Runtime.Serialization;

namespace com.obrotro.authentication.tokens {
	
    [Serializable]
    public class UserDomainPasswordCredentials: ChangeablePasswordBasedAccessToken, SIDBasedToken, ISerializable {
	
        private readonly string user;
        private readonly string domain;
        private string[] groupSids;
        private string userSid;

        public UserDomainPasswordCredentials(string user, string domain, string password)
            : base(password) {
				// User must be non-empty, but domain may be empty; an empty domain is what the
				// two-argument constructor passes.
				if (string.IsNullOrEmpty(user)){
					throw new ArgumentNullException("user");
				}

				if (domain == null){
					throw new ArgumentNullException("domain");
				}

				if (password == null){
					throw new ArgumentNullException("password");
				}

			this.user = user;
			this.domain = domain;
        }

        /**
         * The version without a domain
         */
        public UserDomainPasswordCredentials(string user, string password)
            : this(user, "", password) {

        }

        public override string UserIdentity {
            get{
				checkState();

				if (domain.Length > 0) {
					return domain + "\\" + user;
				}else {
					return user;
				}
			}
		}

        public override string ShortUserName {
			get{
				return User;
			}
		}

        public string User {
            get{
				checkState();

				return user;
			}
		}

        public string Domain {
            get{
				checkState();

				return domain;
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

        public override AccountIdentity AccountIdentity{
			get{
				return new AccountIdentity(user, domain, null);
			}
		}

        public UserDomainPasswordCredentials(SerializationInfo information, StreamingContext context): base(information, context) {
			// These keys must match the ones written in GetObjectData, or the values come back
			// missing.
			user = (string)information.GetValue("user", typeof(string));
            domain = (string)information.GetValue("domain", typeof(string));
            userSid = (string)information.GetValue("userSid", typeof(string));
            groupSids = (string[])information.GetValue("groupSids", typeof(string[]));
		}

        /// <summary>
        /// Because the class lists ISerializable itself, the interface maps to this new method; it
        /// writes the base data first, then the four fields the serialization constructor reads
        /// back.
        /// </summary>
        public new void GetObjectData(SerializationInfo information, StreamingContext context) {
			base.GetObjectData(information, context);
			information.AddValue("user", this.user);
            information.AddValue("domain", this.domain);
            information.AddValue("userSid", this.userSid);
            information.AddValue("groupSids", this.groupSids);
        }
	}
}
