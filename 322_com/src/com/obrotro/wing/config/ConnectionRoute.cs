namespace com.obrotro.wing.config {
	using com.obrotro.wing.types;

	/// The ConnectionRoute class is used to find out just how to connect to an application.
	/// This is important in deployments where the WebPN service resides behind a NAT
	/// server, since in these cases the addresses the WebPN service knows about are not the
	/// same as those that the client sees, so some remapping needs to be done.
	public interface ConnectionRoute {

		/// <summary>
		/// True when clients must use the alternate, remapped address, as happens behind NAT.
		/// </summary>
		bool UseAlternateAddress{get;}

		/// <summary>
		/// Gives the translators for ICA and CGP addresses through the two out parameters.
		/// </summary>
		void GetAddressTranslators(out ConnectionRouteExtensions.AddressTranslator icaTranslator, out ConnectionRouteExtensions.AddressTranslator cgpTranslator);
	}
}
