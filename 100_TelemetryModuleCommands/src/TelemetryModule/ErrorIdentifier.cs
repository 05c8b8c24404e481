/*
 * Identifiers for the ways a user authentication request can fail.
 */
namespace TelemetryModule
{
	public enum ErrorIdentifier
	{
		UserAuthenticationRequestFailed,
		UserAuthenticationNoResponse,
		UserAuthenticationNoDataStream,
		UserAuthenticationForbidden,
		UserAuthenticationNoResult
	}
}
