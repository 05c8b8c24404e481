namespace com.obrotro.authentication.tokens {
	/// <summary>
	/// Marks tokens whose user and group SIDs can be listed to a server (from the token's
	/// SIDBasedToken values) in place of credentials.
	/// </summary>
	public interface SupportsSidEnumeration : SIDBasedToken {
	}
}
