namespace com.obrotro.wing.types {

	/// <summary>
	/// Describes a proxy by its type.
	/// </summary>
	public interface ProxySpecification {

		/// The type of proxy
		///
		/// @return The type of proxy from the accepted list
		ProxyType ProxyType{get;}
	}
}
