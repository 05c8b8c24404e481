namespace com.obrotro.authentication.tokens {
	/**
	 * Interface provided for tokens that support integrated authentication to backend servers.
	 * @since 2.6.0
	 */
	public interface SupportsIntegrated{
		
		/*
		 * @return true if integrated authentication should be used for servers supporting it
		 * @since 4.1.0
		 */
		bool UseIntegrated{
			// True asks for integrated authentication on servers that support it.
			get;
			set;
		}
	}
}
