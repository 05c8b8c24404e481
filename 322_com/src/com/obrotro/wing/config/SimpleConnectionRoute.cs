namespace com.obrotro.wing.config {
	using com.obrotro.wing.types;

	/// <summary>
	/// A route that leaves addresses as they are, using either the normal or the alternate
	/// address of a server.
	/// </summary>
	public class SimpleConnectionRoute : ConnectionRoute {

		public bool UseAlternateAddress { get; set; }

		public void GetAddressTranslators(out ConnectionRouteExtensions.AddressTranslator icaTranslator, out ConnectionRouteExtensions.AddressTranslator cgpTranslator) {
			icaTranslator = address => address;
			cgpTranslator = address => address;
		}
	}
}
