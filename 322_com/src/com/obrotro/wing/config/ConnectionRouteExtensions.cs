/*
 * Holds the delegate type that maps one service address to another.
 */
namespace com.obrotro.wing.config {

	using com.obrotro.wing.types;

	public static class ConnectionRouteExtensions {

		public delegate ServiceAddress AddressTranslator(ServiceAddress address);
	}
}
