using System.Security.Principal;

namespace com.obrotro.wing.config {
	/// <summary>
	/// A test applied to the address each incoming request comes from.
	/// </summary>
	public interface AddressCondition {

		/// This method is called upon any incoming request from Authenticating AuthPN clients to the NAS.
		/// This method is used to perform (if any) restrictions based on the address from where the incoming request is received.
		/// @param address Address from which the incoming request is received.
		///  @return true if further processing of the incoming request should continue and false if not.
		bool test(string address);
	}
}
