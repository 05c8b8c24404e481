using System.Globalization;

namespace com.obrotro.wi.config {

	/// @since 2.0.0
	public interface ConfigurationProvider { 
		/// <summary>
		/// Configuration used by the web interface.
		/// </summary>
		WIConfiguration getWIConfiguration(); 
		string getConfigurationLocation();

		PNAConfiguration getPNAServerSideConfiguration();
		string getPNAClientSideConfiguration();
		string getPNAClientSideConfigurationDTD();

		/// Reloads the configuration ignoring any caching that may prevent a configuration
		/// reload if the configuration has not changed recently.
		/// Only trusts local code use from the controllers
		/// @since 3.5.0
		void trustedReloadConfiguration();

		void setSiteInfo(string baseSiteURL, string sitePath);
		CultureInfo getDefaultLocale();
	}
}
