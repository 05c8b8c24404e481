/*
 * Carries a numeric reason and a text message inside WCF faults, where callers cast a ReasonCode
 * member into Reason.
 */
using System.Runtime.Serialization;

namespace Obrotro.Authentication.UserCredentialServices
{
    [DataContract]
    public class FederatedAuthenticationServerFault
    {
        private int _reasonCode;
        private string _details;

        /// <summary>
        /// The values are what the int Reason carries over the wire, so renumbering a member
        /// changes what the other side reads.
        /// </summary>
        public enum ReasonCode
        {
            NetworkError = 0,
            AccessDenied = 1,
            TooBusy = 2,
            UnknownRole = 3,
            InvalidUserPrincipalName = 4,
            UnsupportedOperation = 5,
            LogonEvidenceTooStale = 6,
            LogonEvidenceRejected = 7
        }

        [DataMember]
        public int Reason
        {
            get { return _reasonCode; }
            set { _reasonCode = value; }
        }

        [DataMember]
        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }

		/// <summary>
		/// Used for logs, it shows the raw number rather than the enum name, such as Error: 0 for
		/// NetworkError.
		/// </summary>
		public override string ToString()
		{
			return "FederatedAuthenticationServerFault: " + "[" + "Error: " + Reason + "]" + "[" + "Details: " + Details + "]";
		}
    }
}
