using System.Security.Cryptography;
using com.obrotro.wing.util;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;
using com.obrotro.wing.core;

namespace com.obrotro.wing.webpn
{

	/**
	 * Abstraction of a backend farm a source contains.
	 * 
	 * This object must be thread-safe and be valid for the lifetime of the core-api context in which it was first used.
	 * 
	 * @since 3.0.0
	 */
	public interface MPSFarm: PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester {

		/**
		 * @return the case-insensitive name of the farm.
		 * 
		 * @since 3.0.0
		 */
		string Name {get;}

	}
}
