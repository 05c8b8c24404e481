using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.TokenValidation;
using System.Web;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security;

namespace Obrotro.Web.AuthenticationManager
{
	/// <summary>
	/// The primary class for Obrotro Web 2.0 for holding authentication session state.
	/// Use the GetAuthManager static method from a HttpContext to properly load the object from the session.
	/// </summary>
	[Serializable()]
	public class AuthManager
	{
		/// <summary>
		/// The Session state key
		/// </summary>
		private const string CTXS_AUTH_MANAGER = "CtxsAuthManager";

		/// <summary>
		/// Cache of STA tokens for well known URLS
		/// </summary>
		private readonly Dictionary<string, string> _serviceUrlToTokenCache = new Dictionary<string, string>();
		/// <summary>
		/// Tokens cached under a root hint are reused by GetTokenString for any service URL whose
		/// base is that root.
		/// </summary>
		private readonly Dictionary<string, string> _serviceRootHintToTokenCache = new Dictionary<string, string>();
		/// <summary>
		/// Tokens keyed by the challenge realm (service id), reused when a service reports
		/// "notoken" for a different URL in the same realm.
		/// </summary>
		private readonly Dictionary<string, string> _serviceIdToTokenCache = new Dictionary<string, string>();

		/// <summary>
		/// Blurb to show in browser as user logged in, typically domain\user format
		/// </summary>
		public string UserDisplayName { get; set; }
		
		/// <summary>
		/// Constructed form of user email which is used to logon.
		/// </summary>
		public string LogonUsername { get; set; }

		/// <summary>
		/// Common Obrotro.DeliveryServicesClients processing of user credentials
		/// </summary>
		public ExplicitAuthenticator ExplicitAuthenticator { get; set; }

		/// <summary>
		/// Used to query Token Issuing Service capabilities and find well known service URLs
		/// </summary>
		public ProtocolEnumerator ProtocolEnumerator { get; set; }

		/// <summary>
		/// Common method to Common Utility methods to examine and parse authentication tokens
		/// </summary>
		public TokenClaimsEnumerator TokenClaimsEnumerator { get; set; }

		/// <summary>
		/// The first challenge this session ever received; set once in ProcessAuthChallenge and
		/// never overwritten afterwards.
		/// </summary>
		public ObneZoChallenge BootstrapChallenge { get; set; }

		/// <summary>
		/// This value is used to determine if we've already responded to Wing's last challenge for re-authentication
		/// and taken some action (attempt to auth) to avoid infinite looping.
		/// </summary>
		public ObneZoChallenge LastChallengeReceived { get; set; }

		/// <summary>
		/// Discovered during data path discovery, or parsed for as part of Explicit Authentication
		/// Required for STA token requests.
		/// </summary>
		public string TokenIssuingServiceUrl { get; set; }

		/// <summary>
		/// The token returned from ExplicitAuthenticator for use with the Token Issuing Service
		/// </summary>
		public string PrimaryToken { get; private set; }

		public CredentialUpdateInformation CredentialUpdateInfo { get; set; }

		public LogoffInformation LogoffInformation { get; set; }

		public bool IsUsingNativeToken { get; set; }

		public string NativeToken { get; set; }

		/// <summary>
		/// Compared exactly against the challenge reason; only these two reasons lead to a token
		/// reissue attempt.
		/// </summary>
		protected const string NO_TOKEN = "notoken";
		protected const string TOKEN_EXPIRED = "expired";

		/// <summary>
		/// Creates a new AuthManager
		/// </summary>
		public AuthManager()
		{
			ProtocolEnumerator = new ProtocolEnumerator();
			TokenClaimsEnumerator = new TokenClaimsEnumerator();
		}

		/// <summary>
		/// Convience method to get or load AuthManager state from an HttpContext
		/// </summary>
		/// <param name="httpContext">HttpContext containing a Session variable</param>
		/// <returns></returns>
		public static AuthManager GetAuthManager(HttpContextBase httpContext)
		{
			// Throws if httpContext is null; TerminateSession is the only member here that
			// tolerates a null context.
			return GetAuthManager(httpContext.Session);
		}

		/// <summary>
		/// Convience method to get or load AuthManager state from an HttpSessionState
		/// </summary>
		/// <param name="httpSession">Session object</param>
		/// <returns>AuthManager context</returns>
		public static AuthManager GetAuthManager(HttpSessionStateBase httpSession)
		{
			// A missing entry creates and stores a fresh manager, so this never returns null while
			// a session exists.
			if (httpSession[CTXS_AUTH_MANAGER] == null)
			{
				var newAuthCtx = new AuthManager();

				httpSession[CTXS_AUTH_MANAGER] = newAuthCtx;
			}

			// The session entry must hold an AuthManager under this key, otherwise this cast
			// throws InvalidCastException.
			return (AuthManager)httpSession[CTXS_AUTH_MANAGER];
		}

		/// <summary>
		/// Explicit setter for the security token used for STS
		/// </summary>
		/// <param name="token">Base64 encoded, zlib compressed DataContract-XML Obrotro Unified Authentication Token</param>
		public void SetPrimaryToken(string token)
		{
			PrimaryToken = token;
		}

		/// <summary>
		/// Sets the PrimaryToken state given a Unified Authentication Token response.  
		/// The token is the PWOHAM token, and if the tokenResponse contains CredentialUpdate
		/// extensions appropriate state will be set. 
		/// (<seealso cref="CredentialUpdateInformation"/> for more information).
		/// </summary>
		/// <param name="tokenResponse"></param>
		public void SetPrimaryToken(RequestTokenResponse tokenResponse)
		{
			PrimaryToken = tokenResponse.Token;
			// The response is passed through an "as" cast, so a plain response without credential
			// update extensions arrives as null.
			this.CredentialUpdateInfo = new CredentialUpdateInformation(tokenResponse as RequestTokenResponseWithCredentialUpdate);
		}

		/// <summary>
		/// Sets the logoff relying party information given a Unified Authentication Token response 
		/// that contains RFW Logoff URL information contained in it.
		/// 
		/// <b>Do NOT</b> call this method unless you have a valid relative url specifier -- it will result
		/// in an error 
		/// </summary>
		/// <param name="tokenResponse"></param>
		public void SetLogoffInformation(RequestTokenResponse tokenResponse, string relativeRfwLogoffUrl)
		{
			this.LogoffInformation = new LogoffInformation(tokenResponse as RequestTokenResponseWithCredentialUpdateWebLogoff, relativeRfwLogoffUrl);
		}

		/// <summary>
		/// Gets a cached STA token for a serviceURL, either stored for that exact URL or for a
		/// service root hint that is a base of the URL.
		/// </summary>
		/// <param name="serviceUrl"></param>
		/// <returns>the cached token, or null if none is known for the URL</returns>
		public string GetTokenString(string serviceUrl)
		{
			string token;
			// Throws ArgumentNullException for a null serviceUrl; an exact URL match always wins
			// over root hints.
			this._serviceUrlToTokenCache.TryGetValue(serviceUrl, out token);

			if (token == null)
			{
				// Throws UriFormatException when serviceUrl is not absolute, and each root hint
				// key must be absolute too.
				Uri svcUri = new Uri(serviceUrl);
				//so we couldn't find a token for this URL, but if we have
				//a serviceRootHint variant of the URL then we can compare to see if this URI has that root
				//since it is higher order. This is legal because the token will restrict this token to 
				//that subtree of URLs. If we need to request a new one we need to take care to scope it properly
				foreach (var serviceRootKV in this._serviceRootHintToTokenCache)
				{
					var rootHint = new Uri(serviceRootKV.Key);
					// Dictionary order is unspecified, so when several hints cover the URL, the
					// one chosen is not defined.
					if (rootHint.IsBaseOf(svcUri))
					{
						token = serviceRootKV.Value;
						break;
					}
				}
			}

			return token;
		}

		/// <summary>
		/// Removes all cached tokens
		/// </summary>
		public void FlushServiceTokens()
		{
			_serviceUrlToTokenCache.Clear();
			_serviceRootHintToTokenCache.Clear();
			_serviceIdToTokenCache.Clear();
		}

		/// <summary>
		/// Convenience method to manually set fake service tokens if you know the service host and token string
		/// </summary>
		/// <param name="serviceUrl">Host portion of service URL (eg http://host/path/to/service)</param>
		/// <param name="token">Encoded dataContract-XML token</param>
		public void SetTestToken(string serviceUrl, string token)
		{
			this._serviceUrlToTokenCache[serviceUrl] = token;
		}

		/// <summary>
		/// Use this method to handle an authentication challenge for a token for a WebService, 
		/// returning a AuthChallengeResult challenge to be sent to the cient when one is returned and you
		/// wish to have the client re-authenticate be the target of a route, or simply provision a new token
		/// when the client already holds an HTML form in which it will send as a POST a revised token.
		/// </summary>
		/// <param name="challenge">The STA token challenge that triggered the error</param>
		/// <param name="locationUrl">The URL you wish the client be redirected to to fetch a new STA token.  Use this where you have no client HTML/Form with which to provide the new front token.</param>
		/// <param name="lifetime">The duration for the new STA token if a new one needs to be requested.  Typically you'll use 00:10:00 (10 minutes) in this case because the token won't be returned anyways.</param>
		/// <param name="newToken">The token provisioned by the this method if a new one is needed for the service to use for this request.  If this token is non-null you can provide it for your client within a HTML page with the value provisioned as StaToken.</param>
		/// <param name="wrChallenge">A WebReceiverChallenge you can simply return as the result from your action</param>
		public void ProcessAuthChallenge(HttpContextBase httpContext, ObneZoChallenge challenge, string locationUrl, TimeSpan lifetime, out string newToken, out WebReceiverChallenge wrChallenge)
		{
			// This string is the cache key, so lookups must use the same string form of the URI.
			string serviceUrl = challenge.RequestUri.ToString();

			// The reason for failure: "notoken" is reported when no token was send; "expired" will be reported if the token is no
			// longer active; "stale" will be report if the requested lifetime was too long for the service to accept.
			string reason = challenge.Reason;

			newToken = null;
			wrChallenge = null;

			//Store the first auth failure in case we need to direct based on it later
			if (this.BootstrapChallenge == null)
			{
				this.BootstrapChallenge = challenge;
			}

			//If this AuthManager doesn't know where the TIS is, set it to the one indicated 
			if (this.TokenIssuingServiceUrl == null)
			{
				// Throws if the challenge carries no locations; only the first location is used.
				this.TokenIssuingServiceUrl = challenge.Locations[0];
			}

			//If we have a PrimaryToken, we can try to fetch another token, or resume that other operations 
			//may have successfully done so
			if (this.PrimaryToken != null)
			{
				//if this is notoken or expired try and reissue
				if (reason == NO_TOKEN || reason == TOKEN_EXPIRED)
				{
					//ok we are done, we've got a valid challenge and we need to re-authenticate
					//so first let's try and reissue
					ObneZoChallenge authChallenge;

					//  When the token request fails because no valid token is specified, try to reuse an
					//  existing token for the same realm first. Then request a new one only if none is available.
					if (reason == NO_TOKEN)
					{
						string token;
						// A realm hit returns at once without a Token Issuing Service call and
						// leaves LastChallengeReceived unchanged.
						_serviceIdToTokenCache.TryGetValue(challenge.Realm, out token);
						if (token != null)
						{
							newToken = token;
							_serviceUrlToTokenCache[serviceUrl] = token;
							if (challenge.ServiceRootHint != null)
							{
								_serviceRootHintToTokenCache[challenge.ServiceRootHint] = token;
							}
							return;
						}
					}

					// The lifetime passed in becomes the requested lifetime; RequestToken throws
					// when TokenIssuingServiceUrl or PrimaryToken is empty.
					RequestTokenResponse tokenResponse = RequestToken(challenge.Realm, serviceUrl, challenge.ServiceRootHint, lifetime, out authChallenge);

					//We've got a new token, so lets just store that for the threads caller to recover and then return
					if (authChallenge == null)
					{
						// Early return leaves wrChallenge null, which is how callers tell a fresh
						// token from a challenge.
						newToken = tokenResponse.Token;
						return;
					}

					//The token request itself was challenged, so report the reason it gave
					reason = authChallenge.Reason;
				} //end code for checking if failure was notoken or expired

				//We couldn't get a new token, and we'll end up sending the client back to where they need to be to authenticate.
				//We'll blow away the session and any authmanager we may have had with it
				if (!IsUsingNativeToken)
				{
					// With a native token the session survives, so its cached state stays
					// available after the challenge is sent.
					TerminateSession(httpContext);
				}
			}

			//if we got this far, we know we got a challenge from the webservice itself, won't be resolved by a new token
			//We store this as we may need to check to see if this challenge has been fulfilled later, and not trigger another
			//response or change behavior
			//In general, if this is set, it can go away if we go back for a new token and get one			
			this.LastChallengeReceived = challenge;

			//so we need to send this to the client so they terminate the current expired session and re-initiate at the locationUrl
			wrChallenge = new WebReceiverChallenge()
			{
				LocationUrl = locationUrl,
				Reason = reason
			};
		}

		/// <summary>
		/// An internal helper method used to request a new STA token
		/// </summary>
		/// <param name="serviceId">Id of the service we need a token for</param>
		/// <param name="serviceUrl">URL for the service foo we need a token for</param>
		/// <param name="serviceRootHint">Optional root URL the token is also valid for</param>
		/// <param name="lifeTime">Ten minutes probably</param>
		/// <param name="authChallenge">The challenge returned by the Token Issuing Service, if any</param>
		/// <returns></returns>
		private RequestTokenResponse RequestToken(string serviceId, string serviceUrl, string serviceRootHint, TimeSpan lifeTime, out ObneZoChallenge authChallenge)
		{

			// Validation happens before any network call, so a failed precondition never reaches
			// the Token Issuing Service.
			if (String.IsNullOrEmpty(serviceUrl))
			{
				// Exceptions thrown here are not caught by the catch block below and reach the
				// caller directly.
				throw new ArgumentException("authMgr.serviceUrl");
			}

			if (string.IsNullOrEmpty(this.PrimaryToken))
			{
				throw new System.InvalidOperationException("authMgr.PrimaryToken");
			}

			if (string.IsNullOrEmpty(this.TokenIssuingServiceUrl))
			{
				throw new System.InvalidOperationException("TokenIssuingServiceUrl");
			}

			authChallenge = null;
			RequestTokenResponse requestToken = null;
			try
			{
				HttpWebResponse response = TokenIssuingClient.RequestToken(this.TokenIssuingServiceUrl, new RequestToken()
				{
					RequestedLifetime = lifeTime.ToString(),
					RequestTokenTemplate = "",
					ServiceId = serviceId,
					ServiceUrl = serviceUrl,
				}, this.PrimaryToken, null, (CookieContainer)null, new string[] { "application/vnd.obrotro.requesttokenresponse+xml" }, (IDictionary<string, string>)null);

				// A successful token is written to all three caches, so GetTokenString finds it on
				// later requests.
				requestToken = TokenIssuingClient.ParseResponseForTokenResponse(response);
				string token = requestToken.Token;
				//Cache the tokens for this specific url to avoid infitie looping and re-auth due to cache failure
				this._serviceUrlToTokenCache[serviceUrl] = token;
				// The realm entry is what lets a later "notoken" challenge reuse this token.
				this._serviceIdToTokenCache[serviceId] = token;
				if (serviceRootHint != null)
				{
					this._serviceRootHintToTokenCache[serviceRootHint] = token;
				}
			}
			//Don't throw upwards on ObneZoChallenge, return them as authChallenge objects
			catch (Exception ex)
			{
				// Non-web exceptions become null here; IsObneZoChallenge must therefore
				// handle null for them to be rethrown.
				WebException wex = ex as WebException;
				if (ObneZoChallenge.IsObneZoChallenge(wex))
				{
					ObneZoChallenge challenge = ObneZoChallenge.Parse(wex, new Uri(serviceUrl));
					authChallenge = challenge;
				}
				else
				{
					// Anything that is not an auth challenge keeps its original stack via bare
					// throw.
					throw;
				}
			}
			// Null exactly when authChallenge is set; callers must check authChallenge before
			// reading Token.
			return requestToken;
		}

		/// <summary>
		/// This method can be invoked to destroy a given HttpSession on the active context.
		/// 
		/// It also clears dangling cookie(s) (such as .CTXS_Auth and .CTXS_CSRFTOKEN) and the ASP.NET session cookie.
		/// </summary>
		/// <param name="httpContext">the HTTPContext objec to use in clearing cookies and the session</param>
		public void TerminateSession(HttpContextBase httpContext)
		{
			//null so we can use this without checking whether the httpContext it null
			if (httpContext == null)
			{
				// Returning early also skips cookie expiry, since the cookies need the context.
				return;
			}

			//We need to invalidate the session so we can't use the current state
			if (httpContext.Session != null)
			{
				(httpContext.Session).Abandon();
			}

			//Clear dangling cookie(s), left behind by the (just) abandoned session. CTXS.CSRFTOKEN
			//is a transitional cookie whose job it is to go with the user session, and was left
			//behind
			Obrotro.Web.Proxy.Filters.CsrfToken.Expire(httpContext);

			//Clear the .CTXS_Auth cookie established by the WEB 2.0 auth library
			Obrotro.Web.Proxy.Filters.AuthCookie.Expire(httpContext);

			//Clear the ASP.NET_SessionId, to finish the job of abandoning the session we started
			Obrotro.Web.Proxy.Utilities.CookieHelper.Expire(httpContext, "ASP.NET_SessionId");
		}
	}
}
