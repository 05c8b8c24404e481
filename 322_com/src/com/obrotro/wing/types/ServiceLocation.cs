namespace com.obrotro.wing.types {

	/// A common abstraction to an object that may have arbitrary ICA and/or CGP addresses.
	public interface ServiceLocation {

		/// Returns the "legacy/3rd party" ICA representation of this address including all ICA address information.
		/// Is guaranteed not to return null
		/// @return A string representing a ObrotroICAFile legacy address
		string toICAAddress();
	}
}
